// Stand-in for the UI framework's RalvoRo.CommonUI.VLabUIAssit (host): UI-wide state the windows read and set.
using System;

namespace RalvoRo.CommonUI
{
    public class VLabUIAssit
    {
        public static VLabUIAssit Instance { get; } = new VLabUIAssit();

        /// <summary>The UI language is written right to left.</summary>
        public bool IsArabic { get; set; }

        /// <summary>The lab objects' own UI (labels over the objects) is shown.</summary>
        public bool IsLabObjectUIShown { get; private set; } = true;

        /// <summary>The view type of the window the user works in.</summary>
        public Type CurrentWnd { get; private set; }

        public void ShowLabObjectUI(bool show)
        {
            IsLabObjectUIShown = show;
        }

        public void SetCurrentWnd(Type wndType)
        {
            CurrentWnd = wndType;
        }
    }
}
