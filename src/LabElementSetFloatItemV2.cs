/*
 * Binds a float parameter from the view model to a spinner with minus and plus buttons and an
 * optional unit label. InitValue copies the value, step, format and range from vm into the spinner
 * and sizes the label, and InitOthers applies vm.Editable to every control. BindEvent subscribes
 * OnValueChange, which writes each spinner change back to vm, refreshes the buttons and passes the
 * new value on through SetValue. UpdateBtnStatus is shared by the initial setup and every change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabElementSetFloatItemV2 : LabElementSetBaseItem
    {
        private bool _IsFloat = true;

        [SerializeField]
        private RalvoRo.UIWidgets.SpinnerFloat _SpnnrValue;
        [SerializeField]
        private Button _BtnMinus;
        [SerializeField]
        private Button _BtnPlus;
        [SerializeField]
        private Text _postName;
        [SerializeField]
        private RalvoRo.UIWidgets.ChildPointEvent _btnMinusEvent;
        [SerializeField]
        private RalvoRo.UIWidgets.ChildPointEvent _btnPlusEvent;
        [SerializeField]
        private Text numText;

        void Start() {
            _btnMinusEvent.onPointerEnter.AddListener(OnPointerEnter);
            _btnMinusEvent.onPointerExit.AddListener(OnPointerExit);
            _btnPlusEvent.onPointerEnter.AddListener(OnPointerEnter);
            _btnPlusEvent.onPointerExit.AddListener(OnPointerExit);
        }

        private void OnPointerEnter(PointerEventData eventData)
        {
        }

        private void OnPointerExit(PointerEventData eventData)
        {
        }

        protected override void InitValue()
        {
            _SpnnrValue.Value = vm.FloatDisplayValue;
            _SpnnrValue.Step = vm.FloatStepValue;
           _SpnnrValue.Format=vm.FloatFormatValue;
            // The range is copied only when max is strictly greater than min, so equal or inverted
            // bounds leave the spinner's existing limits untouched.
            if (vm.FloatMaxValue > vm.FloatMinValue)
            {
                _SpnnrValue.Max = vm.FloatMaxValue;
                _SpnnrValue.Min = vm.FloatMinValue;
            }
            if (string.IsNullOrEmpty(_PostName))
            {
                _postName.gameObject.SetActive(false);
            }
            else
            {
                _postName.gameObject.SetActive(true);
                _postName.text = _PostName;
                // The label is widened to its preferred text width plus 10 units of padding; for
                // example, a text measuring 30 gets a width of 40.
                _postName.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,_postName.preferredWidth+10);
            }
        }


        protected override void InitOthers()
        {
            var enable = vm.Editable;
            _SpnnrValue.enabled = enable;
            _SpnnrValue.interactable = enable;
            _BtnMinus.interactable = enable;
            _BtnPlus.interactable = enable;
            // This runs after the blanket enable above so that a button whose limit is already
            // reached is switched off again.
            UpdateBtnStatus(vm.FloatDisplayValue);
        }

        /// <summary>
        /// The plus button is disabled at or above max and the minus button at or below min;
        /// otherwise each follows vm.Editable. The value is clamped into the range. Example: with
        /// min 0, max 10 and value 10, plus is off and minus follows Editable. With min and max
        /// both 0 and value 0, both buttons are off.
        /// </summary>
        private float UpdateBtnStatus(float value)
        {
            float temp = value;
            if (temp >= vm.FloatMaxValue)
            {
                temp = vm.FloatMaxValue;
                _BtnPlus.interactable = false;
            }
            else
            {
                _BtnPlus.interactable = vm.Editable;
            }
            if (temp <= vm.FloatMinValue)
            {
                temp = vm.FloatMinValue;
                _BtnMinus.interactable = false;
            }
            else
            {
                _BtnMinus.interactable = vm.Editable;
            }

            return temp;
        }

        protected override void BindEvent()
        {
            if (_SpnnrValue != null)
            {
                // The spinner's change event drives all later updates.
                _SpnnrValue.onValueChangeFloat.AddListener(OnValueChange);
            }
        }
               
        private  void OnValueChange(float value)
        {
            // vm is updated before SetValue is called, so it already holds the new value at that
            // point.
            vm.FloatDisplayValue = value;
            UpdateBtnStatus(value);           
            // The array holds an empty first element, the parameter key, and the value formatted
            // with the spinner's format string.
            SetValue(new[] { string.Empty, vm.ParaKey,  value.ToString(_SpnnrValue.Format) });
       }
    }
}
