/*
 * Shows a float parameter on a slider with min, mid and max scale labels and a floating value
 * label. InitValue copies the range and value into the slider, fills the scale texts and positions
 * the label. Each slider change is sent through SetValue as formatted text, and then UpdateValue
 * refreshes the texts, moves the label along the track, stores the value in vm and applies
 * vm.IsEditor to the slider.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RalvoRo.CommonUI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabElementSetSliderItem : LabElementSetBaseItem
    {
        [SerializeField]
        private Slider _slider;
        [SerializeField]
        private GameObject _labelObj;
        [SerializeField]
        private Text _label;
        [SerializeField]
        private GameObject _scaleObj;
        [SerializeField]
        private Text _content;
        [SerializeField]
        private Text _postName;

        protected override void InitValue()
        {
            _slider.maxValue = vm.FloatMaxValue;
            _slider.minValue = vm.FloatMinValue;
            _slider.value = vm.FloatDisplayValue;

            // Scale labels are expected as children of _scaleObj named "Text0", "Text0.5" and
            // "Text1".
            Text minText = _scaleObj.transform.Find("Text0").GetComponent<Text>();
            if (minText != null)
            {
                minText.text = string.Format("{0}", vm.FloatMinValue);
            }
            Text midText = _scaleObj.transform.Find("Text0.5").GetComponent<Text>();
            if (midText != null)
            {
                // The midpoint is the mean of the bounds; for example, min 0 and max 10 give 5.
                midText.text = string.Format("{0}", (vm.FloatMinValue + vm.FloatMaxValue) / 2);
            }
            Text maxText = _scaleObj.transform.Find("Text1").GetComponent<Text>();
            if (maxText != null)
            {
                maxText.text = string.Format("{0}", vm.FloatMaxValue);
            }

            UpdateValue(vm.FloatDisplayValue);

        }

        private void UpdateValue(float value)
        {
            // Equal bounds would divide by zero in the position math below, so nothing is updated
            // and vm is not written.
            if (vm.FloatMaxValue == vm.FloatMinValue)
            {
                return;
            }


            // The value is rounded through the format string and parsed back, so 3.14159 with "F2"
            // becomes 3.14.
            var txtValue = Convert.ToSingle(value.ToString(vm.FloatFormatValue));

            _label.text = string.Format("{0}{1}", txtValue, _PostName);

            RectTransform labelObjRect = _labelObj.GetComponent<RectTransform>();

            _content.text = string.Format("{0}{1}{2}", Name, txtValue, _PostName);

            if (VLabUIAssit.Instance.IsArabic)
            {
                // In Arabic mode, x runs from 108 at min to -108 at max; otherwise it runs from
                // -125 to 125. For example, with min 0, max 10 and value 5, x is 0 in both cases.
                labelObjRect.localPosition = new Vector3(108 - (value - vm.FloatMinValue) / (vm.FloatMaxValue - vm.FloatMinValue) * 216, labelObjRect.localPosition.y, labelObjRect.localPosition.z);
            }
            else
            {
                labelObjRect.SetLocalPositionX(-125 + (value - vm.FloatMinValue) / (vm.FloatMaxValue - vm.FloatMinValue) * 250);
            }

            vm.FloatDisplayValue = value;
            if (_slider != null)
            {

                // Slider access follows vm.IsEditor and is reapplied on every update.
                _slider.enabled = vm.IsEditor;
                if (_slider.handleRect != null)
                {
                    Button handleButton = _slider.handleRect.GetComponent<Button>();
                    if (handleButton != null)
                    {
                        handleButton.interactable = vm.IsEditor;
                    }
                }
            }
        }

        protected override void InitOthers()
        {

        }

        protected override void BindEvent()
        {
            if (_slider != null)
            {
                _slider.onValueChanged.AddListener(OnValueChanged);
            }
        }
        void OnValueChanged(float value)
        {
            // SetValue receives the formatted text before UpdateValue stores the value in vm.
            SetValue(new[] { string.Empty, vm.ParaKey, value.ToString(vm.FloatFormatValue) });
            UpdateValue(value);
        }
    }
}
