/*
 * Shows the parameter edit window of a lab object. BindViewModel creates the view model and makes
 * it the binding context, and InitWnd caches the Title, Content and Templates children and wires
 * the close button. The opening sequence runs both before the view model's OnOpen, which fills the
 * elements and calls UpdateItems to rebuild the rows from the templates.
 */
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using UnityEngine.UI;
using VLabUIFrame.DataBinding.Binding;

namespace RalvoRo.VLabPlayerViewPad
{
    /// <summary>
    /// The parameter edit window of a lab object: its name, one row a value parameter (the row template
    /// named after the parameter's box type) and a close button.
    /// </summary>
    public class LabObjEditWnd : CommonUIView
    {
        private Text title;
        private Transform content;
        private Transform templates;

        private LabObjEditViewModel labObjEditViewModel
        {
            get
            {
                return this.viewModel as LabObjEditViewModel;
            }
        }

        protected override void BindViewModel()
        {
            var viewModel = new LabObjEditViewModel(this);
            this.BindingContext().DataContext = viewModel;
            this.viewModel = viewModel;
            this.CreateBindingSet(viewModel)
                .Build();
        }

        protected override void InitWnd()
        {
            base.InitWnd();
            title = transform.Find("Title").GetComponent<Text>();
            content = transform.Find("Content");
            templates = transform.Find("Templates");
            transform.Find("BtnClose").GetComponent<Button>().onClick.AddListener(CloseWnd);
        }

        public void UpdateItems()
        {
            title.text = labObjEditViewModel.LabObjectName;
            // Old rows are cleared so that reopening with another object's data keeps no rows of
            // the previous one.
            CommonUIUtil.DestroyAllChild(content.gameObject);
            foreach (var element in labObjEditViewModel.Elements)
            {
                // a double box uses the float row
                var boxType = element.BoxType == BoxType.DoubleNumBox ? BoxType.FloatNumBox : element.BoxType;
                // Templates needs a child named after each box type in use. For example, a
                // DoubleNumBox element clones the child named FloatNumBox.
                var item = Instantiate(templates.Find(boxType.ToString()).gameObject, content);
                item.SetActive(true);
                var setItem = item.GetComponent<LabElementSetBaseItem>();
                // Rows without an editing component only show the translated name and the display
                // value.
                if (setItem != null)
                {
                    setItem.InitItem(element);
                    // Each edit goes to the view model, which puts the object id first and sends
                    // it to the parameter manager.
                    setItem.ValueChange = labObjEditViewModel.OnValueChange;
                }
                else
                {
                    item.GetComponent<LabElementSetNameItem>().SetName(CommonUIUtil.Translate(element.ParaName), element.DisplayValue);
                }
            }
            // Lays the new rows out now, so their sizes and places are set in this frame instead
            // of at the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content as RectTransform);
        }
    }
}
