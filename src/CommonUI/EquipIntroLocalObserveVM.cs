/*
 * Lists the observation points of the equipment's introduction and records which one the user
 * picks. CreateObserationItems asks the view for one item per point, and CreateObservationItemVM
 * builds the item view model for an index. OnClickObservationItem stores the pick in
 * CurObservationData, which also reaches the main clone through the shared model view model. The
 * camera comes from that same model view model.
 */
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The local observation view
    /// </summary>
    public interface IEquipIntroLocalObservationPart
    {
        EquipLocalObservationItemVM CreateLoacalObservationItem(int index);
    }

    /// <summary>
    /// Local observation: an item an observation point; the chosen one's part is what the model camera turns to
    /// </summary>
    public class EquipIntroLocalObserveVM : EquipIntroBaseViewModel
    {
        /// <summary>
        /// The model observed and the point chosen
        /// </summary>
        public class ObservationData
        {
            private readonly EquipIntro3DModelViewModel _modelVM;

            public ObservationData(EquipIntro3DModelViewModel modelVM)
            {
                _modelVM = modelVM;
            }

            /// <summary>
            /// Evaluated on each read, so it follows the current ModelGuid and clone; the lookup
            /// fails if the clone has not been created.
            /// </summary>
            public Transform modelTrans => _modelVM.ModelDict[_modelVM.ModelGuid];
            public EquipLocalObservationItemVM itemVM;
        }

        private readonly EquipIntro3DModelViewModel _modelVM;
        private IEquipIntroLocalObservationPart _view;

        public EquipIntroLocalObserveVM(EquipIntro3DModelViewModel modelVM)
        {
            _modelVM = modelVM;
            // One ObservationData lives as long as this view model; only its itemVM changes, on
            // each click.
            CurObservationData = new ObservationData(modelVM);
        }

        public Camera ModelCam => _modelVM.ModelCam;
        public ObservationData CurObservationData { get; }

        /// <summary>
        /// False until UpdateData supplies data, and also when the introduction has no points;
        /// CreateObserationItems itself does not check this.
        /// </summary>
        public bool HasObservationData => curIntroData != null && curIntroData.observationPoints.Count > 0;

        public void SetObservationView(IEquipIntroLocalObservationPart view)
        {
            _view = view;
        }

        public void CreateObserationItems()
        {
            for (int i = 0; i < curIntroData.observationPoints.Count; i++)
            {
                _view.CreateLoacalObservationItem(i);
            }
        }

        public EquipLocalObservationItemVM CreateObservationItemVM(int index)
        {
            // A new item view model is built on every call; none is cached.
            return new EquipLocalObservationItemVM(curIntroData.observationPoints[index]);
        }

        public void OnClickObservationItem(EquipLocalObservationItemVM vm)
        {
            CurObservationData.itemVM = vm;
        }
    }

    /// <summary>
    /// An observation point
    /// </summary>
    public class EquipLocalObservationItemVM
    {
        public EquipLocalObservationItemVM(EquipIntroObservationData data)
        {
            DisplayName = data.displayName;
            LabelId = data.labelId;
            Introduce = data.introduce;
            PartPath = data.partPath;
        }

        public string DisplayName { get; }
        public string LabelId { get; }
        public string Introduce { get; }
        public string PartPath { get; }
    }
}
