using System;
using Autofac;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// Base of the equipment introduction window's part view models: the introduction shown.
    /// </summary>
    public class EquipIntroBaseViewModel : ViewModelBase
    {
        public EquipIntroData curIntroData;

        public virtual void UpdateData(EquipIntroData data)
        {
            curIntroData = data;
        }
    }

    /// <summary>
    /// Operate buttons: sign and local observation buttons per the model's data; Check opens the equipment list.
    /// </summary>
    public class EquipIntroBaseBtnsPartVM : EquipIntroBaseViewModel
    {
        private readonly EquipmentIntroduceMainWndViewModel _mainVM;

        public EquipIntroBaseBtnsPartVM(EquipmentIntroduceMainWndViewModel mainVM)
        {
            _mainVM = mainVM;
        }

        /// <summary>
        /// Both flags are read from the main view model at each access, not cached.
        /// </summary>
        public bool HasLabel => _mainVM.HasLabelData;

        public bool HasLocalObserve => _mainVM.HasLocalObservation;

        public void OnClickCheckBtn()
        {
            DependencyInjection.Container.Resolve<VLabCommonUIManager>().OpenWnd(typeof(EquipmentIntroduceAllWndViewModel));
        }
    }

    /// <summary>
    /// Introduce text: listens to the picture part's message to jump to a content.
    /// </summary>
    public class EquipIntroIntroducePartVM : EquipIntroBaseViewModel
    {
        public const string PictureChangeMsg = "EquipIntroPictureChange";

        // the introduction window is single: a new window's listener replaces the closed one's
        private static Action<string, object> _jumpCallback;

        public void RegistContentPosJump(Action<string, object> callback)
        {
            if (_jumpCallback != null)
            {
                // Because the field is static, removing the previous callback first leaves exactly
                // one listener on the message across windows.
                UnRegisterMessageUI(PictureChangeMsg, _jumpCallback);
            }
            // The instance is kept so that this same delegate can be unregistered later.
            _jumpCallback = callback;
            RegisterMessageUI(PictureChangeMsg, _jumpCallback);
        }
    }

    /// <summary>
    /// Pictures: the picture shown tells the introduce text which content to jump to.
    /// </summary>
    public class EquipIntroPicturePartVM : EquipIntroBaseViewModel
    {
        public void SendPictureChangeMsg(string jumpId)
        {
            // The jump id travels as the message's object payload.
            SendMessageUI(EquipIntroIntroducePartVM.PictureChangeMsg, jumpId);
        }
    }

    /// <summary>
    /// Sign tabs: which pages the introduction has.
    /// </summary>
    public class EquipIntroModelSignVM : EquipIntroBaseViewModel
    {
        /// <summary>
        /// UpdateData must have been called first; these read curIntroData and its lists without
        /// null checks.
        /// </summary>
        public bool hasStructureData => curIntroData.structures.Count > 0;

        public bool HasMicroData => curIntroData.hasMicro;

        public bool HasPictureData => curIntroData.pictureList.Count > 0;

        public bool HasVideoData => curIntroData.hasVideo;
    }
}
