/*
 * Builds a row of part buttons for the observed model, lays them out inside bg, and tweens the
 * model camera to a part when its button is picked. ShowObservationItems drives the flow: it
 * resets the view, attaches and initializes a ModelCameraBehavior on the view model's camera,
 * rebuilds the items, sizes bg, then picks and selects a default. Items made through
 * CreateLoacalObservationItem collect in _localObservationItems, and layout and default selection
 * read that list by index. Disabling or destroying this view returns the camera to its captured
 * pose.
 */
using System;
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;


namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class LocalObservationPart : EntityObserve_BaseView, IEquipIntroLocalObservationPart
    {
        private GameObject _itemPrefab;

        private RectTransform _bgRect;
        private RectTransform _rectTransform;
        private const int maxWidth = 964;
        private const int itemSpacing = 0;
        private const int padding = 30;
        public Action DefaulViewImmediatly { get; set; }
        public Action<List<EquipIntroContentData>> UpdateIntroduceText { get; set; }
        public Action<bool> UpdateExitObserveBtnState { get; set; }

        List<LocalObservationItem> _localObservationItems = new List<LocalObservationItem>();

        private int _selectedIndex = 0;

        ModelCameraBehavior _camBehavior;

        public override void InitUI()
        {

            _bgRect = transform.Find("bg") as RectTransform;
            _itemPrefab = _bgRect.Find("LocalObservationItem").gameObject;
            // The grid layout is switched off so it does not override the positions CaculateBgRect
            // sets by hand.
            _bgRect.GetComponent<GridLayoutGroup>().enabled = false;
        }

        public override void UpdateUI()
        {
        }

        EquipIntroLocalObserveVM localObserveVM
        {
            get
            {
                return _viewModel as EquipIntroLocalObserveVM;
            }
        }

        /// <summary>
        /// Each new item is appended, so list order is creation order. The item's view model comes
        /// from the page view model, and clicks go to OnItemSeletcedCallBack.
        /// </summary>
        public EquipLocalObservationItemVM CreateLoacalObservationItem(int index)
        {
            LocalObservationItem newItem = CreateEquipLocalObservationItem();
            EquipLocalObservationItemVM vm = localObserveVM.CreateObservationItemVM(index);
            newItem.Init(vm, OnItemSeletcedCallBack);
            _localObservationItems.Add(newItem);

            return vm;
        }

        LocalObservationItem CreateEquipLocalObservationItem()
        {
            var itemObj = UnityEngine.Object.Instantiate(_itemPrefab, _itemPrefab.transform.parent);
            LocalObservationItem component = itemObj.AddComponent<LocalObservationItem>();
            component.gameObject.SetActive(true);
            return component;
        }

        void OnItemSeletcedCallBack(EquipLocalObservationItemVM vm)
        {
            localObserveVM.OnClickObservationItem(vm);
            //update text
            EquipIntroContentData content = new EquipIntroContentData("", "", CommonUIUtil.Translate(vm.Introduce, null));

            UpdateIntroduceText?.Invoke(new List<EquipIntroContentData> { content});

            //update camera
            DefaulViewImmediatly?.Invoke();
            // The part is found by its relative path under the current model. With no match, Find
            // gives null and SwichCameraTarget only logs an error.
            Transform partTarget = localObserveVM.CurObservationData.modelTrans.Find(vm.PartPath);
            _camBehavior.SwichCameraTarget(partTarget);
        }

        void OnDisable()
        {
            // With the index back at 0, a later ShowObservationItems with no matching label
            // selects the first item.
            _selectedIndex = 0;
            _camBehavior.RecoverCamera();
        }

        void OnDestroy()
        {
            _camBehavior.RecoverCamera();
        }

        public void ShowObservationItems(string curLabelId)
        {
            DefaulViewImmediatly?.Invoke();
            var camObj = localObserveVM.ModelCam.gameObject;
            _camBehavior = camObj.GetComponent<ModelCameraBehavior>();
            if (_camBehavior == null)
            {
                _camBehavior = camObj.AddComponent<ModelCameraBehavior>();
            }
            // Init runs on every call, so the origin pose and distance are captured again from
            // wherever the camera is now. The two callbacks hide the exit button while a camera
            // tween runs and show it again when the tween ends.
            _camBehavior.Init(localObserveVM.ModelCam,
                localObserveVM.CurObservationData.modelTrans,
            () =>
            {
                UpdateExitObserveBtnState?.Invoke(false);
            },
            () =>
            {
                UpdateExitObserveBtnState?.Invoke(true);
            });

            InitLocalObservationItems();
            CaculateBgRect();
            CaculateDefaultSelect(curLabelId);
            SetDefaultSelect();

        }

        void InitLocalObservationItems()
        {
            // Old items are destroyed before new ones are created, so the list holds only the
            // current model's items.
            ClearObservationList();
            localObserveVM.CreateObserationItems();

        }

        void ClearObservationList()
        {
            for (int i = 0; i < _localObservationItems.Count; i++)
            {
                UnityEngine.Object.Destroy(_localObservationItems[i].gameObject);
            }
            _localObservationItems.Clear();
        }



        /// <summary>
        /// Places items left to right at y -36 and sizes bg, wrapping to a second row at y -96 when
        /// the total width passes maxWidth. With five active items 200 wide, the running totals are
        /// 230, 430, 630, 830 and 1030, so firstRow is 4. Since 1030 exceeds 964, the height is
        /// (1030 / 964 + 1) * 50 + 32 = 132 and the width is 800 + 30 = 830. The fifth item is
        /// recentred at 30 + 200 - 100 - 15 = 115.
        /// </summary>
        void CaculateBgRect()
        {
            int realItemCnt = GetRealItemsCount();
            float totalWidth = padding;
            int firstRow = 0;
            for (int i = 0; i < realItemCnt; i++)
            {
                float itemWidth = _localObservationItems[i].Width;
                totalWidth += itemWidth;
                totalWidth += itemSpacing;
                // firstRow counts the leading items whose running width stays strictly below
                // maxWidth. A total of exactly 964 still takes the single-row branch below.
                if (totalWidth < maxWidth)
                {
                    firstRow++;
                }
                // Each x is the item's centre: the running right edge minus half its width,
                // shifted back by half the padding so the row starts 15 units in.
                _localObservationItems[i].SetAnchorPos(totalWidth - itemWidth * 0.5f - padding / 2f, -32 - 4);
            }
            totalWidth -= itemSpacing;
            if (totalWidth > maxWidth)
            {
                float newHeight = ((int)totalWidth / maxWidth + 1) * 50 + 32;
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
                float newWidth = 0;
                for (int i = 0; i < firstRow; i++)
                {
                    newWidth += _localObservationItems[i].Width;
                    newWidth += itemSpacing;
                }
                newWidth += padding;
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                float secondWidth = padding;
                for (int i = firstRow; i < realItemCnt; i++)
                {
                    float itemWidth = _localObservationItems[i].Width;
                    secondWidth += itemWidth;
                    secondWidth += itemSpacing;
                    _localObservationItems[i].SetAnchorPos(secondWidth - itemWidth * 0.5f - padding / 2f, -32 - 64);
                }
            }
            else
            {
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 72);
            }
        }

        int GetRealItemsCount()
        {
            int cnt = 0;
            for (int i = 0; i < _localObservationItems.Count; i++)
            {
                if (_localObservationItems[i].gameObject.activeSelf)
                {
                    cnt += 1;
                }
            }
            return cnt;

        }
        /// <summary>
        /// The current _selectedIndex is kept when the label id is null or empty, or when no active
        /// item has that LabelId. Otherwise the first active match wins.
        /// </summary>
        void CaculateDefaultSelect(string curLabelId)
        {
            if (string.IsNullOrEmpty(curLabelId))
            {
                return;
            }
            for (int i = 0; i < _localObservationItems.Count; i++)
            {
                if (_localObservationItems[i].gameObject.activeSelf && _localObservationItems[i].LabelId == curLabelId)
                {
                    _selectedIndex = i;

                    return;
                }
            }
        }





        void SetDefaultSelect()
        {
            if (_localObservationItems.Count > 0)
            {
                _localObservationItems[_selectedIndex].SetSelected();
            }
        }
    }
}
