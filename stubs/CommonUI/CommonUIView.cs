// Stand-in for the UI framework's window classes (RalvoRo.CommonUI, host): VLabWndBase (a window: closing it)
// and CommonUIView (a window with a view model, built by VLabCommonUIManager.OpenWnd), the window attribute
// and its enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    public enum ViewType
    {
        Connect,
    }

    /// <summary>The window groups of the UI root, one child root each.</summary>
    public enum WndGroupType
    {
        Normal,
        Overlay,
        Container,
        DefinitionWnd,
        Other,
    }

    public enum WndModelType
    {
        NonModal,
        Floating,
    }

    /// <summary>Names the group a window opens in (no attribute: Normal).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class VLabWndAttribute : Attribute
    {
        public WndGroupType GroupType { get; }

        public VLabWndAttribute(WndGroupType groupType, WndModelType modelType)
        {
            GroupType = groupType;
        }
    }

    public class VLabWndBase : MonoBehaviour
    {
        internal bool isClosed;

        /// <summary>Closes the window: OnClose(), then the window's object is destroyed (OnDestoryed() from its OnDestroy).</summary>
        public void CloseWnd()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;
            OnClose();
            Destroy(gameObject);
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void OnDestoryed()
        {
        }

        private void OnDestroy()
        {
            OnDestoryed();
        }
    }

    public class CommonUIView : VLabWndBase
    {
        /// <summary>Keys the windows sent to the player's analytics (SendMessageDataTracking), oldest first.</summary>
        public static readonly List<string> DataTracking = new List<string>();

        public ViewModelBase viewModel;

        /// <summary>The UI manager's opening sequence.</summary>
        internal void Open(object data)
        {
            BindViewModel();
            BindEvents();
            InitWnd();
            Setlanguage();
            viewModel.OnOpen(data);
            OnOpen();
        }

        protected virtual void BindViewModel()
        {
        }

        protected virtual void BindEvents()
        {
        }

        protected virtual void InitWnd()
        {
        }

        protected virtual void Setlanguage()
        {
        }

        protected virtual void OnOpen()
        {
        }

        public string GetStringByID(string id)
        {
            return CommonUIUtil.GetStringByID(id);
        }

        /// <summary>The player's analytics: logged.</summary>
        public void SendMessageDataTracking(string key)
        {
            DataTracking.Add(key);
            Debug.Log("DataTracking: " + key);
        }
    }
}
