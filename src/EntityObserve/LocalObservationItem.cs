/*
 * A toggle button for one local observation, sized to fit its translated name. Turning it on
 * darkens the text and passes the view model to the callback given to Init. Init must run before
 * any other member, because it fetches the RectTransform, Text and Toggle they use.
 */
using RalvoRo.CommonUI;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    internal class LocalObservationItem : MonoBehaviour
    {
        public float            Width { get; private set; }
        public bool             IsOn    => tog.isOn;
        public string           LabelId => itemVm.LabelId;

        RectTransform                                   bgRect;
        Text                                            btnTxt;
        EquipLocalObservationItemVM                     itemVm;
        Toggle                                          tog;
        string                                          modelGuid;
        /// <summary>
        /// Example: text 70 wide gives Width 90, which is raised to 108; text 120 wide gives 140.
        /// </summary>
        const int                                       padding  = 20;
        const int                                       minWidth = 108;
        Color                                           selectedTxtColor;
        System.Action<EquipLocalObservationItemVM>      OnToggleSelectedCallBack;
        /// <summary>
        /// Starts false, so the first change to false is ignored.
        /// </summary>
        bool                                            lastValue;

        public void Init(EquipLocalObservationItemVM vm, System.Action<EquipLocalObservationItemVM> callBack)
        {
            bgRect = transform as RectTransform;
            btnTxt = transform.Find("Label").GetComponent<Text>();
            tog    = GetComponent<Toggle>();

            itemVm   = vm;

            btnTxt.text = CommonUIUtil.Translate(vm.DisplayName, null);
            float width = btnTxt.preferredWidth;
            Width = width + padding;

            // Items wider than the minimum are set to ignore layout groups, so their placement is
            // left to SetAnchorPos.
            if (Width > minWidth)
            {
                LayoutElement le = gameObject.GetComponent<LayoutElement>();
                if (le == null)
                {
                    le = gameObject.AddComponent<LayoutElement>();
                }

                le.ignoreLayout = true;
            }

            Width = Mathf.Max(minWidth, Width);
            bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
            // The text rect gets the bare text width; the background gets the padded and clamped
            // Width.
            btnTxt.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            ColorUtility.TryParseHtmlString("#3c3c3c", out selectedTxtColor);

            tog.name = vm.DisplayName;
            OnToggleSelectedCallBack = callBack;
            tog.onValueChanged.AddListener((b) =>
            {
                OnTogValueChange(b);
            });
            tog.gameObject.AddComponent<ToggleSelectHandler>();
        }

        public void SetSelected() { tog.isOn = true; }

        void OnTogValueChange(bool value)
        {
            if (lastValue == value) { return; }

            if (value)
            {
                //change color
                btnTxt.color = selectedTxtColor;
                OnToggleSelectedCallBack?.Invoke(itemVm);
            }
            else
            {
                btnTxt.color = Color.white;
            }
            lastValue = value;
        }

        /// <summary>
        /// Turning the toggle off on disable runs OnTogValueChange with false, which restores white
        /// text if it was on; the callback is not called.
        /// </summary>
        private void OnDisable() { tog.isOn = false; }

        public void SetAnchorPos(float posX, float posY)
        {
            bgRect.anchoredPosition = new Vector2(posX, posY);
        }
    }
}
