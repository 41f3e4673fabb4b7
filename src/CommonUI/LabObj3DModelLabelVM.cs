/*
 * Draws the introduction labels of each clone held in the shared model dictionary, covering the
 * main model and its slaves. DrawLabels looks each guid up first among equipment objects and then
 * among slaves. It hands each label of that object's IntroData to the view together with the guid,
 * so the view knows which clone the label belongs to. Clones whose object has no introduction data
 * are skipped.
 */
using System.Collections.Generic;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The model's label view
    /// </summary>
    public interface IModelLabelView
    {
        void ClearAllLabelItems();
        void ShowLabel();
        void DrawLabel(string guid, ThreeDModelLabelItemVM itemVm);
        void HideLabels();
    }

    /// <summary>
    /// The model's labels: every label of every model (main and slaves)
    /// </summary>
    public class LabObj3DModelLabelVM : EquipIntroBaseViewModel
    {
        private readonly EquipIntro3DModelViewModel _modelVM;
        private IModelLabelView _view;

        public LabObj3DModelLabelVM(EquipIntro3DModelViewModel modelVM)
        {
            _modelVM = modelVM;
        }

        /// <summary>
        /// A live reference to the model part's dictionary, so it reflects the latest Create3DModel
        /// or DestroyModel.
        /// </summary>
        public Dictionary<string, Transform> DictModels => _modelVM.ModelDict;
        public Camera ModelCam => _modelVM.ModelCam;
        public Camera UICam => _modelVM.UICam;

        /// <summary>
        /// Looks only at the main equipment's introduction, whereas DrawLabels also draws slaves'
        /// labels.
        /// </summary>
        public bool HasLabelData => curIntroData != null && curIntroData.labels.Count > 0;

        public void SetView(IModelLabelView view)
        {
            _view = view;
        }

        public void DrawLabels()
        {
            var equipList = PlayerEntry.CourseScene.EquipObjectList;
            foreach (var kv in DictModels)
            {
                // Slave guids are not found as equipment objects, so they fall through to the
                // Slaves lookup, which is keyed the same way Create3DModel keys the clones.
                var data = (equipList.GetEquipObject(kv.Key) ?? equipList.Slaves[kv.Key]).IntroData;
                if (data == null)
                {
                    continue;
                }
                foreach (var label in data.labels)
                {
                    // A new label view model is made for every label on each call; DrawLabels does
                    // not clear the view first.
                    _view.DrawLabel(kv.Key, new ThreeDModelLabelItemVM(label));
                }
            }
        }
    }

    /// <summary>
    /// A label on a part of a model
    /// </summary>
    public class ThreeDModelLabelItemVM
    {
        public ThreeDModelLabelItemVM(EquipIntroLabelData data)
        {
            Path = data.path;
            DisplayName = data.displayName;
            Quadrant = data.quadrant;
            LabelId = data.labelId;
            Introduce = data.introduce;
        }

        public string Path { get; }
        public string DisplayName { get; }
        public int Quadrant { get; }
        public string LabelId { get; }
        public string Introduce { get; }
    }
}
