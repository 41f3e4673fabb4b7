/*
 * Drives the title bar of the clicked object's popup: its name label and the buttons that forward
 * to the view model. Awake finds the children and wires the buttons once. SetVMData runs later on
 * each refresh to supply the view model, look up the object's parameters and fill in the name.
 * Button clicks go to the view model and do nothing until SetVMData has run.
 */
using Autofac;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabObjClickUI : MonoBehaviour
    {
        private Text ObjName;
        private Button LabObjClickItemEdit;
        private Button LabObjClickItemBig;
        private Button LabObjClickItemSmall;
        private Button LabObjClickItemIntroduce;
        private Button LabObjClickItemDelete;

        private LabObjClickViewModel labObjClickViewModel;

        private LabObjectParameter paras;

        private string id;
        /// <summary>
        /// Finds the children by path and wires the listeners once per component lifetime.
        /// </summary>
        protected void Awake()
        {
            InitUIs();
            BindingEvents();
        }

        private void InitUIs()
        {
            var title = this.transform.Find("Title");
            ObjName = title.Find("ObjName").GetComponent<Text>();
            LabObjClickItemDelete = title.Find("LabObjClickItemDelete").GetComponent<Button>();

            var group = this.transform.Find("ButtonGroup");
            LabObjClickItemEdit = group.Find("LabObjClickItemEdit").GetComponent<Button>();
            LabObjClickItemBig = group.Find("LabObjClickItemBig").GetComponent<Button>();
            LabObjClickItemSmall = group.Find("LabObjClickItemSmall").GetComponent<Button>();
            LabObjClickItemIntroduce = group.Find("LabObjClickItemIntroduce").GetComponent<Button>();
        }

        private void BindingEvents()
        {
            // The null-conditional calls make clicks before SetVMData do nothing.
            LabObjClickItemEdit.onClick.AddListener(() => { labObjClickViewModel?.OnClickBtnEdit(); });
            LabObjClickItemBig.onClick.AddListener(() => { labObjClickViewModel?.OnClickBtnBig(); });
            LabObjClickItemDelete.onClick.AddListener(() => { labObjClickViewModel?.OnClickBtnDelete(); });
            LabObjClickItemIntroduce.onClick.AddListener(() => { labObjClickViewModel?.OnClickBtnIntroduce(); });
            // Clicking the bar brings it in front of its siblings, mirroring what the window does
            // for Content.
            this.gameObject.AddComponent<ClickEventHand>().clickAction += OnPointerClick;
        }

        public void SetVMData(LabObjClickViewModel viewModel)
        {
            labObjClickViewModel = viewModel;

            var paramMgr = DependencyInjection.Container.Resolve<IVLabParameterMgr>();
            id = viewModel.id;
            paras = paramMgr.GetParams(viewModel.id);

            string objName = LabObjClickViewModelUtils.GetLabObjectName(viewModel, paras);
            // The name passes through SplitLabObjectName with a limit of 10 characters before it
            // is displayed.
            const int MaxCharCount = 10;
            ObjName.text = LabObjClickViewModelUtils.SplitLabObjectName(objName, MaxCharCount);

            // The introduce button shows only when the view model allows it.
            LabObjClickItemIntroduce.gameObject.SetActive(viewModel.IsShowIntroduceBtn);
        }

        private void OnPointerClick()
        {
            transform.SetAsLastSibling();
        }
    }
}
