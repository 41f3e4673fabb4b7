/*
 * Forwards each pointer click on this UI object to clickAction, and the click is dropped when no
 * action is assigned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalvoRo.VLabPlayerViewPad
{
    public class ClickEventHand : MonoBehaviour , IPointerClickHandler
    {
        public System.Action clickAction;
      
        public void OnPointerClick(PointerEventData eventData)
        {
           
            clickAction?.Invoke();
        }
    }
}
