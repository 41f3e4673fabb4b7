/*
 * Init resolves the shared VLabCommonUIManager from the Autofac container and maps seven
 * view-model types to the window or item types that display them, all registered as
 * ViewType.Connect. Autofac's Resolve throws if the manager has not been registered, so the
 * container must be built before Init is called.
 */
using Autofac;
using RalvoRo.CommonUI;
using RalvoRo.VLabPlayerViewPad.EntityObserve;
using RalvoRo.VLabPlayerViewPad.LineBreak;
using RalvoRo.VLabPlayerViewPad.TimeControlWnd.CyclicalTime;

namespace RalvoRo.VLabPlayerViewPad
{
    public static class PadRegister
    {
        public static void Init()
        {
            VLabCommonUIManager vLabCommonUIManager = DependencyInjection.Container.Resolve<VLabCommonUIManager>();
            // Each call pairs a view-model type (first) with the view type used to present it
            // (second).
            vLabCommonUIManager.RegisterViewType(typeof(LabObjClickViewModel), typeof(EquipInteractionWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(LabObjEditViewModel), typeof(LabObjEditWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(HintWndViewModel), typeof(WarningTipWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(EquipmentIntroduceMainWndViewModel), typeof(EntityObserve_MainWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(EquipmentIntroduceAllWndViewModel), typeof(EntityObserve_AllWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(CyclicalTimeControlViewModel), typeof(CyclicalTime_ControlWnd), ViewType.Connect);
            vLabCommonUIManager.RegisterViewType(typeof(LineBreakVM), typeof(LineBreak_Item), ViewType.Connect);
        }
    }
}
