/*
 * Turns the Toggle on whenever the EventSystem selects this object, using the Toggle on the same
 * object that Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    /// <summary>
    /// 打开键盘是toggle选中触发的回调
    /// </summary>
    class ToggleSelectHandler : MonoBehaviour, ISelectHandler
    {
        Toggle tog;
        private void Awake()
        {
            tog = GetComponent<Toggle>();
        }

        public void OnSelect(BaseEventData eventData)
        {
            tog.isOn = true;
        }
    }
}
