/*
 * Backs the click menu of one lab object. OnOpen takes the entity id and the click position, then
 * asks the view to rebuild the menu; the view reads the object's current parameters through the
 * properties below. Button handlers hand the id to the parameter manager or open another window
 * through the UI manager, then close the menu by its view model type. While RegisterMsg is in
 * force, a parameter change for this id rebuilds the menu again.
 */
using Autofac;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The click menu of a lab object. Open data: object[] { entity id, screen position of the click }.
    /// </summary>
    public class LabObjClickViewModel : ViewModelBase
    {
        private const string ParamChangedMsg = "LabObjectParamChanged";

        private ILabObjClickView view;

        public string id;
        public Vector3 pos;

        public LabObjClickViewModel(ILabObjClickView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Resolved from the container at each read, so the container must be built before any
        /// member is used.
        /// </summary>
        private IVLabParameterMgr ParamMgr => DependencyInjection.Container.Resolve<IVLabParameterMgr>();
        private VLabCommonUIManager UIManager => DependencyInjection.Container.Resolve<VLabCommonUIManager>();
        /// <summary>
        /// Looked up afresh on each access by the current id, so the menu shows the object's
        /// present values rather than ones cached at opening.
        /// </summary>
        private LabObjectParameter Paras => ParamMgr.GetParams(id);
        private string Guid => LabObjectIdManager.Instance.GetGuid(id);

        /// <summary>
        /// False both when no equipment object has this guid and when it has no introduction data.
        /// </summary>
        public bool IsShowIntroduceBtn => PlayerEntry.CourseScene.EquipObjectList.GetEquipObject(Guid)?.IntroData != null;
        public int OperateParasLength => Paras.OperateParas.Length;
        public bool OperateParasIsShow(int i) => Paras.OperateParas[i].IsShow;
        public bool LabObjectState => Paras.State;
        public bool IsEleLine => Paras.IsEleLine;
        public int LineNodeDataLength => Paras.LineNodes.Length;
        public string LineNodeDataID(int i) => Paras.LineNodes[i];

        /// <summary>
        /// Also runs when the menu is opened while already open, because the UI manager reuses the
        /// single window and hands it the new data.
        /// </summary>
        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            var args = (object[])data;
            id = args[0].ToString();
            // The second element must be a boxed Vector2, since unboxing to another type throws.
            // It widens to Vector3 with z 0, so (120, 340) becomes (120, 340, 0).
            pos = (Vector2)args[1];
            view.UpdateMenu();
        }

        /// <summary>Opens the break item of line node i under parent.</summary>
        public LineBreakVM InitBreakItem(int i, Transform parent)
        {
            // Opened under a parent, so each call makes a new item that the UI manager does not
            // track as a single window.
            return UIManager.OpenWnd(typeof(LineBreakVM), new object[] { id, LineNodeDataID(i) }, parent).viewModel as LineBreakVM;
        }

        public void ClickFixButton()
        {
            ParamMgr.FixLabObject(id);
        }

        public void BreakLineLinksCallback()
        {
            ParamMgr.BreakLineLinks(id);
        }

        public void RegisterMsg()
        {
            RegisterMessageUI(ParamChangedMsg, OnParamChanged);
        }

        public void UnRegisterMsg()
        {
            UnRegisterMessageUI(ParamChangedMsg, OnParamChanged);
        }

        private void OnParamChanged(string msg, object data)
        {
            // The message data is the changed object's id, and changes to other objects are
            // ignored.
            if (id == data.ToString())
            {
                view.UpdateMenu();
            }
        }

        public void OnClickBtnEdit()
        {
            UIManager.OpenWnd(typeof(LabObjEditViewModel), id);
            CloseMenu();
        }

        public void OnClickBtnBig()
        {
            ParamMgr.FocusLabObject(id);
        }

        public void OnClickBtnDelete()
        {
            // the object is gone: its change message must not refresh the menu (the window is destroyed later in Unity)
            UnRegisterMsg();
            CloseMenu();
            ParamMgr.DeleteLabObject(id);
        }

        public void OnClickBtnIntroduce()
        {
            UIManager.OpenWnd(typeof(EquipmentIntroduceMainWndViewModel), Guid);
            CloseMenu();
        }

        private void CloseMenu()
        {
            // Closes the open single window of this view model type, if there is one; nothing
            // happens when it is already closed.
            UIManager.CloseWnd(typeof(LabObjClickViewModel));
        }
    }
}
