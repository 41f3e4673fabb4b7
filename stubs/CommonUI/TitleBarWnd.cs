// Stand-in for the player's title bar window RalvoRo.VLabPlayerUI.TitleBarWnd (host); the pad only names it.
using RalvoRo.CommonUI;

namespace RalvoRo.VLabPlayerUI
{
    public class TitleBarWnd : CommonUIView
    {
    }
}
