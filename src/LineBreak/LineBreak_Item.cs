/*
 * Floating overlay view whose own Button forwards clicks to its view model. BindViewModel creates
 * a LineBreakVM from this view and its GameObject, and InitWnd hooks the Button on the same object
 * to LineBreakClick.
 */
using RalvoRo.CommonUI;
using RalvoRo.UI2;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.LineBreak
{
    [VLabWnd(WndGroupType.Overlay, WndModelType.Floating)]
    public class LineBreak_Item: CommonUIView
    {
        private Button _btn;
        private LineBreakVM wndVM => viewModel as LineBreakVM;

        protected override void BindViewModel()
        {
            base.BindViewModel();
            base.viewModel = new LineBreakVM(this, base.gameObject);
        }

        protected override void InitWnd()
        {
            base.InitWnd();
            _btn = gameObject.GetComponent<Button>();
            _btn.onClick.AddListener(wndVM.LineBreakClick);
        }
    }
}
