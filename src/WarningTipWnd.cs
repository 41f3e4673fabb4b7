/*
 * Shows a message with a close button whose click goes to a HintWndViewModel. BindViewModel
 * creates that view model before InitWnd runs in the opening sequence, so wndVM is already set
 * when the listener is added.
 */
using RalvoRo.CommonUI;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    /// <summary>
    /// The warning tip: a translated message and a button that closes it.
    /// </summary>
    public class WarningTipWnd : CommonUIView
    {
        private Text m_txtMessage;

        private Button m_btnClose;

        private HintWndViewModel wndVM => viewModel as HintWndViewModel;

        protected override void BindViewModel()
        {
            base.BindViewModel();
            base.viewModel = new HintWndViewModel(this);
        }

        protected override void InitWnd()
        {
            base.InitWnd();
            m_txtMessage = transform.Find("BG/Message").GetComponent<Text>();
            m_btnClose = transform.Find("BG/Button").GetComponent<Button>();
            m_btnClose.onClick.AddListener(wndVM.OnClickClose);
        }

        public void ShowMessage(string message)
        {
            // Sets the text exactly as given, with no translation here.
            m_txtMessage.text = message;
        }
    }
}
