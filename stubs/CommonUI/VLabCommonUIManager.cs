// Stand-in for the UI framework's RalvoRo.CommonUI.VLabCommonUIManager (host): registers which view shows a view
// model and opens windows by view model type.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    public class VLabCommonUIManager
    {
        private readonly Dictionary<Type, Type> viewTypes = new Dictionary<Type, Type>();
        // the open single windows (opened without a parent) by view model type
        private readonly Dictionary<Type, CommonUIView> openWnds = new Dictionary<Type, CommonUIView>();

        public void RegisterViewType(Type viewModelType, Type viewType, ViewType type)
        {
            viewTypes[viewModelType] = viewType;
        }

        public Type GetViewType(Type viewModelType)
        {
            return viewTypes[viewModelType];
        }

        /// <summary>
        /// Opens the window of the view model: loads the view's layout, instantiates it under parent (else under
        /// the group root its [VLabWnd] names), adds the view and runs its opening sequence. A window opened
        /// without a parent is single: opening it again while it is open hands it the new data.
        /// </summary>
        public CommonUIView OpenWnd(Type viewModelType, object data = null, Transform parent = null)
        {
            CommonUIView view = GetWnd(viewModelType);
            if (parent == null && view != null)
            {
                view.viewModel.OnOpen(data);
                return view;
            }

            Type viewType = GetViewType(viewModelType);
            bool single = parent == null;
            if (single)
            {
                var attribute = viewType.GetCustomAttribute<VLabWndAttribute>();
                parent = VLabUIComponent.Instance.GetWndGroupRoot(attribute != null ? attribute.GroupType : WndGroupType.Normal);
            }
            GameObject wnd = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(viewType.Name), parent);
            wnd.name = viewType.Name;
            view = (CommonUIView)wnd.AddComponent(viewType);
            if (single)
            {
                openWnds[viewModelType] = view;
            }
            view.Open(data);
            return view;
        }

        /// <summary>The open single window of the view model, or null.</summary>
        public CommonUIView GetWnd(Type viewModelType)
        {
            CommonUIView view;
            if (openWnds.TryGetValue(viewModelType, out view) && view != null && !view.isClosed)
            {
                return view;
            }
            openWnds.Remove(viewModelType);
            return null;
        }

        public void CloseWnd(Type viewModelType)
        {
            GetWnd(viewModelType)?.CloseWnd();
        }
    }
}
