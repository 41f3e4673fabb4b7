using System.Collections.Generic;
using Autofac;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The parameter edit window of a lab object. Open data: the entity id.
    /// </summary>
    public class LabObjEditViewModel : ViewModelBase
    {
        /// <summary>
        /// The edit window, updated on each open.
        /// </summary>
        private LabObjEditWnd view;

        public string id;
        public string LabObjectName;
        /// <summary>One element a value parameter, in the parameters' order.</summary>
        public List<LabElementSetViewModel> Elements = new List<LabElementSetViewModel>();

        public LabObjEditViewModel(LabObjEditWnd view)
        {
            this.view = view;
        }

        private IVLabParameterMgr ParamMgr => DependencyInjection.Container.Resolve<IVLabParameterMgr>();

        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            id = data.ToString();
            LabObjectParameter paras = ParamMgr.GetParams(id);
            LabObjectName = CommonUIUtil.Translate(paras.LabObjectName);
            // Cleared on each open, so reopening for another object does not append to the old
            // rows.
            Elements.Clear();
            foreach (ValuePara para in paras.ValueParas)
            {
                Elements.Add(new LabElementSetViewModel(para, ParamMgr.IsEditor));
            }
            view.UpdateItems();
        }

        /// <summary>A row's change { "", key, values... }: sent to the player for this object.</summary>
        public void OnValueChange(string[] value)
        {
            // Slot 0 of the caller's array is overwritten with this object's id before it is sent.
            value[0] = id;
            ParamMgr.SetParam(value);
        }
    }
}
