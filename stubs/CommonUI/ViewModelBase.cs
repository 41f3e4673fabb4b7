// Stand-in for the UI framework's view model base (RalvoRo.CommonUI.ViewModelBase, host): gets the window's open
// data and talks over the framework's message centre.
using System;

namespace RalvoRo.CommonUI
{
    public class ViewModelBase
    {
        /// <summary>The UI manager hands the open data here each time the window is opened.</summary>
        public virtual void OnOpen(object data)
        {
        }

        public void RegisterMessageUI(string name, Action<string, object> handler)
        {
            UIMessageCenter.Register(name, handler);
        }

        public void UnRegisterMessageUI(string name, Action<string, object> handler)
        {
            UIMessageCenter.UnRegister(name, handler);
        }

        public void SendMessageUI(string name, object data)
        {
            UIMessageCenter.Send(name, data);
        }
    }
}
