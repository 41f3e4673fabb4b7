// Stand-in for the widget set RalvoRo.UIWidgets: ButtonAdvanced (a Button raising pointer enter/exit events),
// Spinner/SpinnerFloat (a clamped value stepped by its plus and minus buttons), and ChildPointEvent.
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RalvoRo.UIWidgets
{
    [Serializable]
    public class PointerUnityEvent : UnityEvent<PointerEventData> { }

    public class ButtonAdvanced : Button
    {
        public PointerUnityEvent onPointerEnter = new PointerUnityEvent();
        public PointerUnityEvent onPointerExit = new PointerUnityEvent();

        public override void OnPointerEnter(PointerEventData eventData) => onPointerEnter.Invoke(eventData);
        public override void OnPointerExit(PointerEventData eventData) => onPointerExit.Invoke(eventData);
    }

    public class ChildPointEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public PointerUnityEvent onPointerEnter = new PointerUnityEvent();
        public PointerUnityEvent onPointerExit = new PointerUnityEvent();

        public void OnPointerEnter(PointerEventData eventData) => onPointerEnter.Invoke(eventData);
        public void OnPointerExit(PointerEventData eventData) => onPointerExit.Invoke(eventData);
    }

    /// <summary>Value kept within Min..Max; a change fires the event; the plus and minus buttons add or take
    /// Step while the spinner is enabled and interactable; the text shows the value.</summary>
    public abstract class SpinnerBase<T> : Selectable where T : struct, INumber<T>, IMinMaxValue<T>
    {
        [SerializeField] private Button _plusButton = null;
        [SerializeField] private Button _minusButton = null;
        [SerializeField] private Text _text = null;
        [SerializeField] private T _value;
        public T Step = T.One;
        public T Min = T.MinValue;
        public T Max = T.MaxValue;

        public T Value
        {
            get { return _value; }
            set
            {
                T clamped = T.Clamp(value, Min, Max);
                bool changed = clamped != _value;
                _value = clamped;
                ShowValue();
                if (changed) Changed(clamped);
            }
        }

        protected void ShowValue() => _text.text = Show(_value);

        protected abstract void Changed(T value);
        protected virtual string Show(T value) => value.ToString();

        private void Awake()
        {
            _plusButton.onClick.AddListener(() => Add(Step));
            _minusButton.onClick.AddListener(() => Add(-Step));
        }

        private void Add(T step)
        {
            if (IsActive() && IsInteractable()) Value += step;
        }
    }

    public class Spinner : SpinnerBase<int>
    {
        [Serializable]
        public class OnChangeEventInt : UnityEvent<int> { }

        public OnChangeEventInt onValueChangeInt = new OnChangeEventInt();

        protected override void Changed(int value) => onValueChangeInt.Invoke(value);
    }

    public class SpinnerFloat : SpinnerBase<float>
    {
        [Serializable]
        public class OnChangeEventFloat : UnityEvent<float> { }

        public OnChangeEventFloat onValueChangeFloat = new OnChangeEventFloat();
        [SerializeField] private string _format = "0.00";

        /// <summary>The number format of the text; setting it shows the value again.</summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; ShowValue(); }
        }

        protected override void Changed(float value) => onValueChangeFloat.Invoke(value);
        protected override string Show(float value) => value.ToString(Format);
    }
}
