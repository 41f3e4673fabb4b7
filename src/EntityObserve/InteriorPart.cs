/*
 * Shows a horizontal strip of interior items for the current equipment and keeps it in step with
 * the interior view-model. UpdateUI rebuilds the strip only when the intro data's guid changes;
 * otherwise it reselects the remembered item. Selecting an item updates the view-model, the label
 * state and the introduce text through delegates set by the main window, and scrolls one step if
 * the item lies outside the computed visible range. Arrow clicks move the content by fixed steps
 * between 0 and contentRectPosXLimit, mirrored for Arabic, and the arrows are enabled from the
 * resulting position. Scroll position and selection are saved on disable and restored on enable.
 */
using System.Collections.Generic;
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class InteriorPart : EntityObserve_BaseView, IEquipIntroInteriorPart
    {
        private GameObject equipInteriorItemPrefab;
        private Button preBtn;
        private Button nextBtn;
        private RectTransform viewPortRect;
        private RectTransform scrollViewContentRect;
        private RectTransform bgRect;
        private List<InteriorItem> interiorItems = new List<InteriorItem>();
        /// <summary>
        /// Index of the selected item; -1 until one is chosen.
        /// </summary>
        private int selectedIndex = -1;
        public System.Action<bool> HideLabelOnEnter { get; set; }

        public EquipIntroInteriorItemVM curItemVM { get; private set; }

        public System.Action<List<EquipIntroContentData>> UpdateIntroduceText { get; set; }

        public System.Action ResetLableSignState { get; set; }

        public System.Action<bool> ToggleModelDrag { get; set; }

        /// <summary>
        /// Strip width at and above which the arrows appear and the background stops growing.
        /// </summary>
        private const int maxWidth = 768;
        const int itemSpacing = 0;
        /// <summary>
        /// Distance one arrow click moves the content.
        /// </summary>
        private const int stepValue = 150;
        private float width;
        /// <summary>
        /// Guid of the intro data the strip was last built for. While it is null, UpdateUI always
        /// builds.
        /// </summary>
        private string oldGuid = null;

        private RectTransform rectTransform;

        private float contentRectPosXLimit
        {
            get
            {
                // Farthest scroll offset. Non-Arabic: content 1000 wide gives 768 - 1000 - 68 =
                // -300, so the content moves left down to -300. Arabic mirrors this to +300.
                if (VLabUIAssit.Instance.IsArabic)
                {
                    return scrollViewContentRect.rect.width - maxWidth + 68;
                }
                else
                {
                    return maxWidth - scrollViewContentRect.rect.width - 68;
                }
            }
        }

        EquipIntroInteriorVM equipIntroInteriorVM
        {
            get
            {
                return _viewModel as EquipIntroInteriorVM;
            }
        }

        /// <summary>
        /// Content position saved by OnDisable and restored by SetLastSelectItem.
        /// </summary>
        private Vector2 oldScrollViewContentPos;

        /// <summary>
        /// Range of items treated as visible. CaculateLastIndex finds it, and selection uses it to
        /// decide whether to auto-scroll.
        /// </summary>
        private int firstIndex;
        private int lastIndex;

        public override void InitUI()
        {
            equipInteriorItemPrefab = transform.Find("Scroll View/Viewport/Content/EquipInteriorItem").gameObject;
            preBtn = transform.Find("Scroll View/preBtn").GetComponent<Button>();
            nextBtn = transform.Find("Scroll View/nextBtn").GetComponent<Button>();
            viewPortRect = transform.Find("Scroll View/Viewport").GetComponent<RectTransform>();
            scrollViewContentRect = transform.Find("Scroll View/Viewport/Content") as RectTransform;
            selectedIndex = -1;
            // Listeners are cleared before adding, so a repeated InitUI does not make one click
            // step twice.
            preBtn.onClick.RemoveAllListeners();
            preBtn.onClick.AddListener(OnClickPreBtn);
            nextBtn.onClick.RemoveAllListeners();
            nextBtn.onClick.AddListener(OnClickNextBtn);
        }

        public override void UpdateUI()
        {
            // Same equipment as last time: the built items are kept and only the selection is
            // reapplied.
            if (!string.IsNullOrEmpty(oldGuid) && string.Equals(equipIntroInteriorVM.curIntroData.guid, oldGuid))
            {
                SetLastSelectItem();
            }
            else
            {
                InitInteriorItems();
                RefreshUIElement();
                SetDefaultSelectItem();
                oldGuid = equipIntroInteriorVM.curIntroData.guid;
            }
            // The visible range is computed a frame later, after layout has settled.
            StartCoroutine(DelayCaculateLastIndex());
        }

        IEnumerator<int> DelayCaculateLastIndex()
        {
            //这里要等一帧，等待vm里的InitInteriorItems执行完毕
            yield return 2;
            // A Unity coroutine that yields a plain value resumes on the next frame, so this runs
            // one frame after UpdateUI.
            CaculateLastIndex();
        }

        /// <summary>
        /// 计算出当前显示列表的显示范围（第一个部件和最后一个部件index
        /// </summary>
        private void CaculateLastIndex()
        {
            firstIndex = 0;
            // lastIndex defaults to the active count, which is past every index. If no item
            // crosses the right edge, selection then never triggers a forward scroll.
            lastIndex = GetEffectiveInteriorItemCount();
            for (int i = 0; i < interiorItems.Count; i++)
            {
                var halfWidth = interiorItems[i].Width * 0.5f;
                // firstIndex is the first item whose span, shifted by the content offset less 10,
                // crosses 0. For example, an item at x 75 with width 150 and offset 0 spans -10 to
                // 140, so firstIndex is 0.
                if (interiorItems[i].AnchorPos.x - halfWidth - 10 + scrollViewContentRect.anchoredPosition.x <= 0 &&
                    interiorItems[i].AnchorPos.x + halfWidth - 10 + scrollViewContentRect.anchoredPosition.x > 0)
                {
                    firstIndex = i;
                    break;
                }
            }
            for (int i = 0; i < interiorItems.Count; i++)
            {
                var halfWidth = interiorItems[i].Width * 0.5f;
                // lastIndex is the first item whose right edge, after the content offset, passes
                // 700.
                if (interiorItems[i].AnchorPos.x + scrollViewContentRect.anchoredPosition.x + halfWidth > 700)
                {
                    lastIndex = i;
                    return;
                }
            }

        }

        private void SetDefaultSelectItem()
        {
            if (interiorItems.Count > 0)
            {
                // SetSelected also fires the selection callback when the toggle is already on.
                interiorItems[0].SetSelected();
            }
        }

        private void OnClickNextBtn()
        {
            var anchorPos = scrollViewContentRect.anchoredPosition;
            // Next moves the content toward contentRectPosXLimit: left by 150 normally, right in
            // Arabic. For example, with x at -200 and a limit of -300, the new value -350 is
            // clamped to -300 and Next is disabled.
            if (VLabUIAssit.Instance.IsArabic)
            {
                anchorPos += new Vector2(stepValue, 0);
                if (anchorPos.x > contentRectPosXLimit)
                {
                    anchorPos = new Vector2(contentRectPosXLimit, anchorPos.y);
                    nextBtn.interactable = false;
                }
            }
            else
            {
                anchorPos -= new Vector2(stepValue, 0);
                if (anchorPos.x < contentRectPosXLimit)
                {
                    anchorPos = new Vector2(contentRectPosXLimit, anchorPos.y);
                    nextBtn.interactable = false;
                }
            }
            SetScrollViewContentPos(anchorPos);
            // The visible range must be recomputed after every scroll.
            CaculateLastIndex();
        }
        private void OnClickPreBtn()
        {
            // Previous moves the content back toward 0 and clamps there, disabling the button.
            var anchorPos = scrollViewContentRect.anchoredPosition;
            if (VLabUIAssit.Instance.IsArabic)
            {
                anchorPos -= new Vector2(stepValue, 0);
                if (anchorPos.x < 0)
                {
                    anchorPos = new Vector2(0, anchorPos.y);
                    preBtn.interactable = false;
                }
            }
            else
            {
                anchorPos += new Vector2(stepValue, 0);
                if (anchorPos.x > 0)
                {
                    anchorPos = new Vector2(0, anchorPos.y);
                    preBtn.interactable = false;
                }
            }
            SetScrollViewContentPos(anchorPos);
            CaculateLastIndex();
        }

        private void SetScrollViewContentPos(Vector2 anchorPos)
        {
            scrollViewContentRect.anchoredPosition = anchorPos;

            // Button states come from the position with 1 unit of tolerance. At 0 only Next is
            // enabled, at the limit only Previous, and in between both.
            if (VLabUIAssit.Instance.IsArabic)
            {
                if (scrollViewContentRect.anchoredPosition.x > contentRectPosXLimit - 1)
                {
                    preBtn.interactable = true;
                    nextBtn.interactable = false;
                }
                else if (scrollViewContentRect.anchoredPosition.x < 1)
                {
                    preBtn.interactable = false;
                    nextBtn.interactable = true;
                }
                else
                {
                    preBtn.interactable = true;
                    nextBtn.interactable = true;
                }
            }
            else
            {
                if (scrollViewContentRect.anchoredPosition.x > -1)
                {
                    preBtn.interactable = false;
                    nextBtn.interactable = true;
                }
                else if (scrollViewContentRect.anchoredPosition.x < contentRectPosXLimit + 1)
                {
                    preBtn.interactable = true;
                    nextBtn.interactable = false;
                }
                else
                {
                    preBtn.interactable = true;
                    nextBtn.interactable = true;
                }
            }
        }
        private void ClearInteriorItems()
        {
            for (int i = 0; i < interiorItems.Count; i++)
            {
                // Item objects are destroyed at once, so the layout rebuild and counts that follow
                // no longer see them.
                GameObject.DestroyImmediate(interiorItems[i].gameObject);
            }
            interiorItems.Clear();
        }

        public EquipIntroInteriorItemVM AddInteriorItem(int index)
        {
            // Items are appended in call order, so list positions follow the order in which they
            // are created.
            var item = CreateEquipInteriorItem();
            var vm = equipIntroInteriorVM.CreateInteriorItemVM(index);
            item.Init(vm, OnItemSeletcedCallBack, OnStructureAnimFinished);
            interiorItems.Add(item);
            return vm;
        }

        private void InitInteriorItems()
        {
            ClearInteriorItems();
            // The view-model creates the items, and the strip is hidden when none of them are
            // active.
            equipIntroInteriorVM.CreateInteriorItems();
            if (GetEffectiveInteriorItemCount() < 1)
            {
                //等待创建完再隐藏部件图片窗口
                viewPortRect.parent.gameObject.SetActive(false);
            }
            else
            {
                viewPortRect.parent.gameObject.SetActive(true);
            }
            // Forces layout now so item positions and widths are valid for the width and range
            // calculations that follow.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContentRect);
        }

        private void OnItemSeletcedCallBack(EquipIntroInteriorItemVM vm)
        {
            // Selecting the structure that is already current in the view-model does nothing.
            if (equipIntroInteriorVM.CurStructureId == vm.StructureId)
            {
                return;
            }
            else
            {
                curItemVM = vm;
            }
            equipIntroInteriorVM.OnInteriorItemClick(vm.Index);
            HideLabelOnEnter?.Invoke(vm.HideLabelOnEnter);
        
            // An item's own introduce text replaces the intro content. Without it, the equipment's
            // full content list is shown again.
            if (string.IsNullOrEmpty(vm.Introduce))
            {
                UpdateIntroduceText?.Invoke(equipIntroInteriorVM.curIntroData.contentList);
            }
            else
            {
                var content = new EquipIntroContentData("", "", CommonUIUtil.Translate(vm.Introduce));
                UpdateIntroduceText?.Invoke(new List<EquipIntroContentData> { content});
            }
            selectedIndex = vm.Index;
            // Scrolls only one step toward an item outside the visible range.
            if (selectedIndex > lastIndex)
            {
                OnClickNextBtn();
            }
            else if (selectedIndex < firstIndex)
            {
                OnClickPreBtn();
            }
        }

        private void OnStructureAnimFinished(string structureId)
        {
            // When an item's animation ends, the main window restores the label and drag state.
            ResetLableSignState?.Invoke();
        }

        private InteriorItem CreateEquipInteriorItem()
        {
            // The template child is cloned next to itself and activated. The template is not in
            // interiorItems, so counts exclude it.
            var equipInteriorItem = GameObject.Instantiate(equipInteriorItemPrefab, equipInteriorItemPrefab.transform.parent).AddComponent<InteriorItem>();
            equipInteriorItem.gameObject.SetActive(true);
            return equipInteriorItem;
        }

        private void CaculateBgWidth()
        {
            // Sums the widths of the first N items, where N is the active count, then adds 2. For
            // example, widths 108 and 170 give 280.
            var count = GetEffectiveInteriorItemCount();
            width = 0;
            for (int i = 0; i < count; i++)
            {
                width += interiorItems[i].Width;
            }
            width += 2;
        }

        private int GetEffectiveInteriorItemCount()
        {
            var count = 0;
            for (int i = 0; i < interiorItems.Count; i++)
            {
                if (interiorItems[i].gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        private void RefreshUIElement()
        {
            bgRect = viewPortRect.parent as RectTransform;
            CaculateBgWidth();
            // Wide strip: arrows are shown, the background is fixed at 768 and the viewport is
            // inset 34 on each side. Narrow strip: no arrows, and the background is the width plus
            // 20 (280 gives 300). Content always gets the full width, and scrolling resets to 0.
            if (width >= maxWidth)
            {
                preBtn.gameObject.SetActive(true);
                nextBtn.gameObject.SetActive(true);
                bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
                viewPortRect.offsetMin = new Vector2(34, 0);
                viewPortRect.offsetMax = new Vector2(-34, 0);
                scrollViewContentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            }
            else
            {
                preBtn.gameObject.SetActive(false);
                nextBtn.gameObject.SetActive(false);
                bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 20);
                viewPortRect.offsetMin = Vector2.zero;
                viewPortRect.offsetMax = Vector2.zero;
                scrollViewContentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            }
            SetScrollViewContentPos(new Vector2(0, 0));
        }

        private void OnDestroy()
        {
            for (int i = 0; i < interiorItems.Count; i++)
            {
                GameObject.DestroyImmediate(interiorItems[i]);
            }
            interiorItems.Clear();
        }

        private void OnEnable()
        {
            // Skipped until a view-model has been assigned.
            if (equipIntroInteriorVM != null)
            {
                for (int i = 0; i < interiorItems.Count; i++)
                {
                    if (interiorItems[i].ToggleIsOn)
                    {
                        interiorItems[i].SetSelected();
                    }
                }
                // Drag is re-enabled both here and in OnDisable.
                ToggleModelDrag?.Invoke(true);
                CaculateLastIndex();
                SetLastSelectItem();
            }
        }

        public void SetLastSelectItem()
        {
            //中断此前的滚动条移动操作，立刻更新滚动条位置
            SetScrollViewContentPos(oldScrollViewContentPos);
            // Reselects the remembered item; if its toggle is already on, its selection callback
            // runs again.
            if (selectedIndex >= 0 && interiorItems.Count > 0)
            {
                interiorItems[selectedIndex].SetSelected();
            }
        }

        private void OnDisable()
        {
            // Saves the scroll position and the index of the toggle that is on for the next
            // enable, then clears the view-model's current structure data.
            oldScrollViewContentPos = scrollViewContentRect.anchoredPosition;
            for (int i = 0; i < interiorItems.Count; i++)
            {
                if (interiorItems[i].ToggleIsOn)
                {
                    selectedIndex = i;
                    break;
                }
            }
            ToggleModelDrag?.Invoke(true);
            equipIntroInteriorVM.ClearCurStructureData();
        }
    }

}
