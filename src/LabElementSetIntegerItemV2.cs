/*
 * Binds an integer parameter from the view model to a spinner with minus and plus buttons and an
 * optional unit label. InitValue sets the step and range before the value, and InitOthers applies
 * vm.Editable to all controls. Each spinner change is written to vm.IntDisplayValue, the button
 * limits are refreshed, and the value is sent through SetValue as plain integer text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class LabElementSetIntegerItemV2 : LabElementSetBaseItem
    {
        [SerializeField]
        private RalvoRo.UIWidgets.Spinner _spnnrValue;
        [SerializeField]
        private Button _btnMinus;
        [SerializeField]
        private Button _btnPlus;
        [SerializeField]
        private Text _postName;
        [SerializeField]
        private RalvoRo.UIWidgets.ChildPointEvent _btnMinusEvent;
        [SerializeField]
        private RalvoRo.UIWidgets.ChildPointEvent _btnPlusEvent;
        [SerializeField]
        private Text numText;

        void Start()
        {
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
            _spnnrValue.Step = vm.IntStepValue;
            // Bounds are applied only when max exceeds min. The value is assigned afterwards, so
            // it meets the new limits.
            if (vm.IntMaxValue > vm.IntMinValue)
            {
                _spnnrValue.Max = vm.IntMaxValue;
                _spnnrValue.Min = vm.IntMinValue;
            }
            _spnnrValue.Value = vm.IntDisplayValue;
            if (string.IsNullOrEmpty(_PostName))
            {
                _postName.gameObject.SetActive(false);
            }
            else
            {
                _postName.gameObject.SetActive(true);
                _postName.text = _PostName;
                // The label width is its preferred text width plus 10 units of padding.
                _postName.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,_postName.preferredWidth+10);
            }
        }

        protected override void InitOthers()
        {
            var enable = vm.Editable;
            _spnnrValue.enabled = enable;
            _spnnrValue.interactable = enable;
            _btnMinus.interactable = enable;
            _btnPlus.interactable = enable;
            // This runs after the blanket enable so that a button at its limit is turned back off.
            UpdateBtnStatus(vm.IntDisplayValue);
        }

        /// <summary>
        /// Ints widen to float for the comparisons. Plus is disabled at or above IntMaxValue and
        /// minus at or below IntMinValue; otherwise each button follows vm.Editable. Example: with
        /// min 1, max 5 and value 3, both buttons follow Editable.
        /// </summary>
        private float UpdateBtnStatus(float value)
        {
            float temp = value;
            if (temp >= vm.IntMaxValue)
            {
                temp = vm.IntMaxValue;
                _btnPlus.interactable = false;
            }
            else
            {
                _btnPlus.interactable = vm.Editable;
            }
            if (temp <= vm.IntMinValue)
            {
                temp = vm.IntMinValue;
                _btnMinus.interactable = false;
            }
            else
            {
                _btnMinus.interactable = vm.Editable;
            }

            return temp;
        }

        protected override void BindEvent()
        {
            if (_spnnrValue != null)
            {
                _spnnrValue.onValueChangeInt.AddListener(OnValueChange);
            }
        }

        private void OnValueChange(int value)
        {
            // The value is stored in vm before the button refresh and before SetValue.
            vm.IntDisplayValue = value;       
            UpdateBtnStatus(value);
            // The value is formatted with the default integer ToString, so 42 becomes "42".
            SetValue(new[] { string.Empty, vm.ParaKey, value.ToString() });
        }
    }
}
