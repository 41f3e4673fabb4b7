/*
 * Opens the introduction of one piece of equipment, chosen by the guid passed as open data. The
 * constructor builds the part view models and collects all nine in _parts; the model, label,
 * observation and interior parts share one EquipIntro3DModelViewModel. OnOpen looks up the
 * equipment, records its guid and code on the model part and hands every part the equipment's
 * IntroData. Only after that does it ask the view to bind and refresh, so the parts already hold
 * the new introduction.
 */
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.CommonUI
{
    public interface IEquipmentIntroduceMainWndView
    {
        void SetViewModel();
        void RefreshPart();
        void UpdateSignBtn();
    }

    /// <summary>
    /// Equipment introduction window. Open data: the equipment guid; every part gets that equipment's introduction.
    /// </summary>
    public class EquipmentIntroduceMainWndViewModel : ViewModelBase
    {
        private readonly IEquipmentIntroduceMainWndView _view;
        private readonly EquipIntroBaseViewModel[] _parts;
        /// <summary>
        /// SetViewModel runs only on the first open; later opens of the same instance just refresh.
        /// </summary>
        private bool _isViewModelSet;

        public EquipIntro3DModelViewModel ModelVM { get; }
        public EquipIntroBaseViewModel TitleVM { get; } = new EquipIntroBaseViewModel();
        public EquipIntroBaseBtnsPartVM BaseBtnsVM { get; }
        public EquipIntroIntroducePartVM IntroduceVM { get; } = new EquipIntroIntroducePartVM();
        public EquipIntroPicturePartVM PictureVM { get; } = new EquipIntroPicturePartVM();
        public EquipIntroModelSignVM ModelSignVM { get; } = new EquipIntroModelSignVM();
        public EquipIntroInteriorVM InteriorVM { get; }
        public EquipIntroLocalObserveVM ObservationVM { get; }
        public LabObj3DModelLabelVM ModelLabelVM { get; }

        public bool HasLocalObservation => ObservationVM.HasObservationData;
        public bool HasLabelData => ModelLabelVM.HasLabelData;

        /// <summary>
        /// The page shown
        /// </summary>
        public EModeSignType CurSignType { get; private set; }

        public EquipmentIntroduceMainWndViewModel(IEquipmentIntroduceMainWndView view)
        {
            _view = view;
            // Created first because the label, observation and interior parts take it in their
            // constructors.
            ModelVM = new EquipIntro3DModelViewModel();
            ModelLabelVM = new LabObj3DModelLabelVM(ModelVM);
            ObservationVM = new EquipIntroLocalObserveVM(ModelVM);
            InteriorVM = new EquipIntroInteriorVM(ModelVM);
            // Takes the window itself, so the buttons' HasLabel and HasLocalObserve read through
            // HasLabelData and HasLocalObservation.
            BaseBtnsVM = new EquipIntroBaseBtnsPartVM(this);
            _parts = new EquipIntroBaseViewModel[]
            {
                ModelVM, TitleVM, BaseBtnsVM, IntroduceVM, PictureVM, ModelSignVM, InteriorVM, ObservationVM, ModelLabelVM
            };
        }

        public override void OnOpen(object data)
        {
            base.OnOpen(data);
            string guid = data as string;
            // The guid must name an existing equipment, since EquipCode and IntroData are read
            // from the result without a check.
            CourseEquipObject equipObject = PlayerEntry.CourseScene.EquipObjectList.GetEquipObject(guid);
            ModelVM.ModelGuid = guid;
            ModelVM.ChoseGuid = guid;
            ModelVM.ChoseEquipCode = equipObject.EquipCode;
            for (int i = 0; i < _parts.Length; i++)
            {
                _parts[i].UpdateData(equipObject.IntroData);
            }

            if (!_isViewModelSet)
            {
                _view.SetViewModel();
                _isViewModelSet = true;
            }
            _view.RefreshPart();
            _view.UpdateSignBtn();
        }

        public void OnSwitchModelSign(EModeSignType type)
        {
            // Only records the page; nothing here refreshes the view.
            CurSignType = type;
        }
    }
}
