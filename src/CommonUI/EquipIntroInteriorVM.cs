/*
 * Shows the interior structures of the cloned equipment one at a time. CreateInteriorItems clears
 * _items and asks the view to add one row per structure of curIntroData; _items is filled only by
 * CreateInteriorItemVM, in call order. A click hides every other structure's part and grows the
 * chosen part from zero to its own scale with a DOTween tween. It then tells that item's
 * listeners. ClearCurStructureData shows all parts again. Parts are found by path under the main
 * clone in the shared model view model's ModelDict, so the clone must exist first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace RalvoRo.CommonUI
{
    /// <summary>
    /// The interior structures view
    /// </summary>
    public interface IEquipIntroInteriorPart
    {
        EquipIntroInteriorItemVM AddInteriorItem(int index);
    }

    /// <summary>
    /// Interior structures: the chosen one's part shows alone (growing in), then its listeners hear the animation ended
    /// </summary>
    public class EquipIntroInteriorVM : EquipIntroBaseViewModel
    {
        /// <summary>
        /// Length of the grow-in in seconds, which is the unit DOTween uses.
        /// </summary>
        private const float AnimDuration = 1f;

        private readonly EquipIntro3DModelViewModel _modelVM;
        private readonly List<EquipIntroInteriorItemVM> _items = new List<EquipIntroInteriorItemVM>();
        private IEquipIntroInteriorPart _view;
        /// <summary>
        /// The running tween, the part it scales and that part's scale before the tween started;
        /// StopStructureAnim needs all three to put an interrupted part back at full size.
        /// </summary>
        private Tweener _animTwe;
        private Transform _animPart;
        private Vector3 _animPartScale;

        public EquipIntroInteriorVM(EquipIntro3DModelViewModel modelVM)
        {
            _modelVM = modelVM;
        }

        public string CurStructureId { get; private set; }

        public void SetView(IEquipIntroInteriorPart view)
        {
            _view = view;
        }

        public void CreateInteriorItems()
        {
            // Positions in _items must match structure indices, because clicks and
            // GetStructurePart look items up by index; clearing keeps a rebuild from appending
            // after old items.
            _items.Clear();
            for (int i = 0; i < curIntroData.structures.Count; i++)
            {
                _view.AddInteriorItem(i);
            }
        }

        public EquipIntroInteriorItemVM CreateInteriorItemVM(int index)
        {
            // Only the last structure is marked as latest; with 3 structures that is index 2.
            var vm = new EquipIntroInteriorItemVM(index, curIntroData.structures[index], index == curIntroData.structures.Count - 1);
            _items.Add(vm);
            return vm;
        }

        public void OnInteriorItemClick(int index)
        {
            // An earlier click's tween is stopped first, and its part is restored to full scale
            // before it may be hidden below.
            StopStructureAnim();
            var item = _items[index];
            CurStructureId = item.StructureId;
            for (int i = 0; i < _items.Count; i++)
            {
                // Example with 4 items and index 1: parts 0, 2 and 3 are hidden and part 1 is
                // shown.
                SetStructurePartActive(i, i == index);
            }

            _animPart = GetStructurePart(index);
            if (_animPart == null)
            {
                Debug.LogErrorFormat("*** structure part == null **** {0}", item.PartPath);
                // With no part to animate, listeners are told at once, so they still get their
                // finished call.
                item.OnStructureAnimationFinished();
                return;
            }
            // The part's current scale becomes the tween's target, and it is saved for
            // StopStructureAnim.
            _animPartScale = _animPart.localScale;
            _animPart.localScale = Vector3.zero;
            _animTwe = _animPart.DOScale(_animPartScale, AnimDuration);
            _animTwe.onComplete = () =>
            {
                // Clearing the reference marks the tween as done, so a later StopStructureAnim
                // neither kills it nor resets the scale.
                _animTwe = null;
                item.OnStructureAnimationFinished();
            };
        }

        /// <summary>
        /// Leaving the structures: every structure's part shows again
        /// </summary>
        public void ClearCurStructureData()
        {
            StopStructureAnim();
            CurStructureId = null;
            for (int i = 0; i < _items.Count; i++)
            {
                SetStructurePartActive(i, true);
            }
        }

        /// <summary>
        /// A structure whose part the model lacks is passed over
        /// </summary>
        private void SetStructurePartActive(int index, bool active)
        {
            var part = GetStructurePart(index);
            if (part != null)
            {
                part.gameObject.SetActive(active);
            }
        }

        private void StopStructureAnim()
        {
            if (_animTwe != null)
            {
                // Kill leaves the part at whatever scale it reached and does not run onComplete,
                // so the interrupted item's listeners are not called.
                _animTwe.Kill();
                _animTwe = null;
                if (_animPart != null)
                {
                    _animPart.localScale = _animPartScale;
                }
            }
        }

        private Transform GetStructurePart(int index)
        {
            // Transform.Find resolves the path relative to the main clone and gives null when
            // nothing matches. The dictionary lookup requires the clone for ModelGuid to exist.
            return _modelVM.ModelDict[_modelVM.ModelGuid].Find(_items[index].PartPath);
        }
    }

    /// <summary>
    /// A structure
    /// </summary>
    public class EquipIntroInteriorItemVM
    {
        /// <summary>
        /// Listeners receive this item's StructureId.
        /// </summary>
        private Action<string> _onAnimFinished;

        public bool isAnimFinished;

        public EquipIntroInteriorItemVM(int index, EquipIntroStructureData data, bool isLatest)
        {
            Index = index;
            StructureId = data.structureId;
            DisplayeName = data.displayName;
            Introduce = data.introduce;
            PartPath = data.partPath;
            HideLabelOnEnter = data.hideLabelOnEnter;
            IsLatest = isLatest;
        }

        public int Index { get; }
        public string StructureId { get; }
        public string DisplayeName { get; }
        public string Introduce { get; }
        public string PartPath { get; }
        public bool HideLabelOnEnter { get; }
        public bool IsLatest { get; }

        public void AddListenerOnStructureAnimationFinished(Action<string> callBack)
        {
            _onAnimFinished += callBack;
        }

        public void RemoveListenerOnStructureAnimationFinished(Action<string> callBack)
        {
            _onAnimFinished -= callBack;
        }

        internal void OnStructureAnimationFinished()
        {
            // When there are no listeners, nothing happens.
            _onAnimFinished?.Invoke(StructureId);
        }
    }
}
