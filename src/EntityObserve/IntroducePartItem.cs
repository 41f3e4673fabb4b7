/*
 * Sets up one entry of the introduction list from its data: translated title and content texts,
 * with each empty part hidden. The item then sizes itself as title plus content plus a gap, so the
 * parent list can stack it. Its raw title, guid and `RectTransform` are exposed for the parent's
 * jump lookup.
 */
using RalvoRo.CommonUI;
using UnityEngine;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class IntroducePartItem : MonoBehaviour
    {
        protected UnityEngine.UI.Text _titleText;
        protected UnityEngine.UI.Text _contentText;

        protected UnityEngine.UI.VerticalLayoutGroup _itemLayoutGroup;

        protected UnityEngine.RectTransform _rectTransform;

        protected EquipIntroContentData _introducedData;

        /// <summary>
        /// Untranslated title, used by the jump lookup; empty when no data is set.
        /// </summary>
        public string sTitle
        {
            get
            {
                if (_introducedData != null)
                {
                    return _introducedData.title;
                }
                return string.Empty;
            }
        }

        public string guid
        {
            get
            {
                if (_introducedData != null)
                {
                    return _introducedData.guid;
                }
                return string.Empty;
            }
        }

        public RectTransform oRectTransform
        {
            get
            {
                return _rectTransform;
            }
        }

        /// <summary>
        /// Returns false when both translated texts are empty, leaving the caller to destroy the
        /// object; otherwise sizes the item and returns true.
        /// </summary>
        public bool Initalization(EquipIntroContentData data)
        {
            _introducedData = data;

            _rectTransform = gameObject.GetComponent<RectTransform>();
            _titleText = _rectTransform.Find("Title").GetComponent<UnityEngine.UI.Text>();
            _contentText = _rectTransform.Find("Content").GetComponent<UnityEngine.UI.Text>();

            // Only the title is trimmed, so a whitespace-only title counts as empty while content
            // is kept as translated.
            string sTitle = CommonUIUtil.Translate(_introducedData.title).Trim();
            _titleText.text = sTitle;

            string sContent = CommonUIUtil.Translate(_introducedData.content);
            _contentText.text = sContent;

            if (string.IsNullOrEmpty(sTitle))
            {
                _titleText.gameObject.SetActive(false);
            }
            if (string.IsNullOrEmpty(sContent))
            {
                _contentText.gameObject.SetActive(false);
            }
            if (string.IsNullOrEmpty(sTitle) && string.IsNullOrEmpty(sContent))
            {
                return false;
            }
            // Content height is set to its text's preferred height, so `UpdateFit` can read it
            // from sizeDelta.
            _contentText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _contentText.preferredHeight);
            UpdateFit();
            return true;
        }

        private void UpdateFit()
        {
            _titleText.rectTransform.localPosition = new Vector3(24, 0);
            // Content sits 16 below the title's bottom edge. For example, a title 40 high puts the
            // content at y -56.
            _contentText.rectTransform.localPosition = new Vector3(_titleText.rectTransform.localPosition.x, _titleText.rectTransform.localPosition.y - _titleText.rectTransform.sizeDelta.y - 16);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_titleText.rectTransform);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_contentText.rectTransform);
            // Item height is title plus content plus the 16 gap; with title 40 and content 120,
            // that is 176.
            float totalHeight = _titleText.rectTransform.sizeDelta.y + _contentText.rectTransform.sizeDelta.y + 16;
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, totalHeight);
        }
    }
}
