using RalvoRo.VLabPlayerViewPad;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The warning tip's view model: open data is the message id.
    /// </summary>
    public class HintWndViewModel : ViewModelBase
    {
        private WarningTipWnd m_view;

        public HintWndViewModel(WarningTipWnd view)
        {
            m_view = view;
        }

        /// <summary>
        /// The open data must be a message id string. The text shown is the one looked up for that
        /// id.
        /// </summary>
        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            m_view.ShowMessage(CommonUIUtil.GetStringByID(data as string));
        }

        public void OnClickClose()
        {
            m_view.CloseWnd();
        }
    }
}
