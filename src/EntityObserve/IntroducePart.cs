/*
 * Shows a collapsible introduction panel built from a list of title and content entries held by
 * the view model. `UpdateContent` clears the old entries and resets the scroll position to the
 * top. It then clones a hidden-layout template once per entry, keeping only the clones whose entry
 * accepts its data. It shows or hides the panel and resizes it. The unfold and shrink buttons swap
 * visibility through `Open` and `Collapse`. A callback registered on the view model scrolls the
 * list to an entry matched by guid or title.
 */
using System.Collections.Generic;
using RalvoRo.CommonUI;
using RalvoRo.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class IntroducePart : EntityObserve_BaseView
    {
        private ScrollRect _scrollView;
        private ButtonAdvanced _unfoldBtn;
        private ButtonAdvanced _shrinkBtn;
        private GameObject _textPreObj;
        private RectTransform _bgRect;

        private RectTransform _contentRect;

        private List<IntroducePartItem> _introduceItemList = new List<IntroducePartItem>();

        public override void InitUI()
        {
            _scrollView = transform.Find("bg/ScrollView").GetComponent<ScrollRect>();
            _unfoldBtn = transform.Find("UnfoldBtn").GetComponent<ButtonAdvanced>();
            _shrinkBtn = transform.Find("ShrinkBtn").GetComponent<ButtonAdvanced>();
            _textPreObj = _scrollView.content.Find("TextPre").gameObject;
            // Title height follows its text, and clones inherit this fitter from the template,
            // which `IntroducePartItem.UpdateFit` relies on when it reads the title's sizeDelta.
            _textPreObj.transform.Find("Title").gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            _bgRect = transform.Find("bg").GetComponent<RectTransform>();

            _contentRect = _scrollView.content;

            _unfoldBtn.onClick.AddListener(Open);
            _shrinkBtn.onClick.AddListener(Collapse);
        }

        public override void UpdateUI()
        {
            UpdateContent(_viewModel.curIntroData.contentList);      
        }

        public void UpdateContent(List<EquipIntroContentData> datas)
        {
            ClearIntroduceItemList();

            var scrollViewPos = _scrollView.content.anchoredPosition;
            // Zeroing the content's y returns the list to its top before the new entries are
            // built.
            _scrollView.content.anchoredPosition = new Vector2(scrollViewPos.x, 0);

            //创建item
            for (int i = 0; i < datas.Count; i++)
            {
                CreateIntroducedItem(datas[i]);
            }

            // No surviving entries, including an empty list, hides the background and both
            // buttons; otherwise the panel is expanded.
            if (_introduceItemList.Count < 1)
            {
                HideAll();
            }
            else
            {
                Open();
            }
            UpdateIntroducedWndSize();
        }

        private void ClearIntroduceItemList()
        {
            for (int i = 0; i < _introduceItemList.Count; i++)
            {
                // `Destroy` only takes effect at frame end, so unparenting first keeps the old
                // entries out of the layout rebuild that runs later in the same update.
                _introduceItemList[i].transform.parent = null;
                GameObject.Destroy(_introduceItemList[i].gameObject);
            }
            _introduceItemList.Clear();
        }

        private void CreateIntroducedItem(EquipIntroContentData data)
        {
            var obj = GameObject.Instantiate(_textPreObj);
            // Clones are placed beside the template under the scroll content, so the content's
            // layout stacks them.
            obj.transform.SetParent(_textPreObj.transform.parent, false);
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            var script = obj.AddComponent<IntroducePartItem>();
            // An entry with neither title nor content text returns false, and its clone is
            // discarded instead of listed.
            if (script.Initalization(data))
            {
                _introduceItemList.Add(script);
                return;
            }
            obj.gameObject.SetActive(false);
            GameObject.Destroy(obj);
        }

        private void HideAll()
        {
            _bgRect.gameObject.SetActive(false);
            _unfoldBtn.gameObject.SetActive(false);
            _shrinkBtn.gameObject.SetActive(false);
        }

        private void Collapse()
        {
            _bgRect.gameObject.SetActive(false);
            _unfoldBtn.gameObject.SetActive(true);
            _shrinkBtn.gameObject.SetActive(false);
        }

        private void Open()
        {
            _bgRect.gameObject.SetActive(true);
            _unfoldBtn.gameObject.SetActive(false);
            _shrinkBtn.gameObject.SetActive(true);
        }

        private void UpdateIntroducedWndSize()
        {
            // The layout is rebuilt a second time before its size is read.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRect);

            var newSize = _bgRect.sizeDelta;
            // Panel height is 65 plus the content height, capped at 800. For example, content 500
            // gives 565, and content 900 gives 800.
            newSize.y = 65f + _contentRect.sizeDelta.y > 800 ? 800 : 65 + _contentRect.sizeDelta.y;
            _bgRect.sizeDelta = newSize;
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // The background is centred vertically in this view, then raised by a sixth of the
            // screen height. For example, a view 1080 high with a 565 background on a 1080 screen
            // gives -257.5 + 180 = -77.5. Both buttons receive the same y, so they stay level with
            // the panel.
            float posY = -((this.transform as RectTransform).rect.height - _bgRect.rect.height) * 0.5f + Screen.height / 6f;
            _bgRect.anchoredPosition = new Vector2(_bgRect.anchoredPosition.x, posY);
            var collapsePos = _shrinkBtn.GetComponent<RectTransform>();
            collapsePos.anchoredPosition = new Vector2(collapsePos.anchoredPosition.x, posY);
            var unfoldPos = _unfoldBtn.GetComponent<RectTransform>();
            unfoldPos.anchoredPosition = new Vector2(unfoldPos.anchoredPosition.x, posY);
        }

        public new void SetViewModel(EquipIntroBaseViewModel vm)
        {
            // The view model is given `JumpTo` as the callback for content jumps; this `new`
            // method hides the base `SetViewModel` only when called through this type.
            _viewModel = vm;
            (_viewModel as EquipIntroIntroducePartVM).RegistContentPosJump(JumpTo);
        }

        /// <summary>
        /// Scrolls so the matched entry sits near the top. An entry is matched by its guid when the
        /// guid is non-empty, and by its untranslated title otherwise. The first match wins.
        /// </summary>
        private void JumpTo(string msgName, object jumpID)
        {
            var titleName = jumpID as string;
            Debug.Log("jump to **** " + titleName);
            for (int i = 0; i < _introduceItemList.Count; i++)
            {
                string sCmpTitle = _introduceItemList[i].sTitle;
                if (!string.IsNullOrEmpty(_introduceItemList[i].guid))
                {
                    sCmpTitle = _introduceItemList[i].guid;
                }
                if (sCmpTitle == titleName)
                {
                    // Scroll offset is capped so the list does not scroll past its end. For
                    // example, an entry at y -300 in content 1000 high gives 298, but the cap is
                    // 1000 - 800 + 60 = 260.
                    float yPos = Mathf.Abs(_introduceItemList[i].oRectTransform.anchoredPosition.y) - 2;
                    float maxYPos = _contentRect.rect.height - 800 + 60;
                    maxYPos = Mathf.Max(maxYPos, 0);
                    yPos = Mathf.Min(yPos, maxYPos);
                    _contentRect.anchoredPosition = new Vector2(_contentRect.anchoredPosition.x, yPos);
                    return;
                }
            }
            Debug.Log("not find jumptitle **** " + titleName);
        }
    }
}
