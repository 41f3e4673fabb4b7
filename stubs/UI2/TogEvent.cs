// Stand-in for the maker's RalvoRo.UI2.TogEvent (UI library): a toggle with its label, a value and callback data;
// raises onPointEvent(callback, isOn) when the toggle changes. (The Enum item reaches it through RalvoRo.UI2 only.)
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.UI2
{
    public class TogEvent : MonoBehaviour
    {
        public Toggle tog;
        public Text text;
        public string des;
        public object[] callback;
        public Action<object[], bool> onPointEvent;

        private void Awake() => tog.onValueChanged.AddListener(isOn => onPointEvent?.Invoke(callback, isOn));
    }
}
