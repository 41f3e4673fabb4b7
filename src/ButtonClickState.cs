/*
 * Shows the ItemLable object while the pointer is pressed on or hovering over the button and hides
 * it when the pointer is released or leaves. Every handler first reads the Button cached in Awake
 * and does nothing while that button is not interactable, so the component expects a Button on the
 * same GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
public class ButtonClickState : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IPointerExitHandler,IPointerEnterHandler
    {
        [SerializeField] private GameObject ItemLable;
        [SerializeField] private Text Lable;
        [SerializeField] private Color Normal;
        [SerializeField] private Color Press;
        private Button _button;
        private void Awake()
        {
            _button = transform.GetComponent<Button>();
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if(_button.interactable==false) return;
            // ItemLable is optional; with none assigned the handlers still run but have nothing to
            // toggle.
            if (ItemLable != null)
            {
                ItemLable.SetActive(true);
            }
        }
        /// <summary>
        /// Press and enter both show the label and release and exit both hide it, so releasing
        /// while still hovering hides it until the pointer re-enters.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
           
            if(_button.interactable==false) return;
            if (ItemLable != null)
            {
                ItemLable.SetActive(false);
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_button.interactable == false) return;
            if (ItemLable != null)
            {
                ItemLable.SetActive(true);
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_button.interactable == false) return;
            if (ItemLable != null)
            {
                ItemLable.SetActive(false);
            }
        }

    }
}
