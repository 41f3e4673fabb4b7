/*
 * Turns EventSystem pointer, drag and selection callbacks into public delegate fields that other
 * code assigns, each called with this GameObject. Get attaches the component on demand, so callers
 * can write UIEventExtend.Get(go).onClick = handler. The operable flag gates every event handler,
 * while OnDisable and OnDestroy clear some delegates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalvoRo.VLabPlayerViewPad
{
    public class UIEventExtend : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler,
        IPointerExitHandler, IDragHandler, IPointerUpHandler, ISelectHandler, IUpdateSelectedHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public delegate void BoolDelegate(GameObject go, bool isClick);

        public VoidDelegate onClick;
        public VoidDelegate SpecialClick;
        public VoidDelegate onGuide;
        public VoidDelegate onDown;
        public VoidDelegate onEnter;
        public VoidDelegate onExit;
        public VoidDelegate onUp;
        public VoidDelegate onDrag;
        public VoidDelegate onSelect;
        public VoidDelegate onUpdateSelect;
        public BoolDelegate onValueChanged;
        public VoidDelegate onDisable;

        /// <summary>
        /// Defaults to true; when false each event handler returns before calling any delegate, but
        /// onDisable still fires.
        /// </summary>
        public bool operable { set; get; } = true;

        /// <summary>
        /// Returns the existing component if present, so repeated calls share one instance and
        /// assigning with = replaces a handler set earlier while += adds to it.
        /// </summary>
        public static UIEventExtend Get(GameObject go)
        {
            UIEventExtend eventExtend = go.GetComponent<UIEventExtend>();
            if (eventExtend == null)
            {
                eventExtend = go.AddComponent<UIEventExtend>();
            }

            return eventExtend;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!operable) return; 
            // onGuide runs before onClick for the same click.
            if (onGuide != null)
            {
                onGuide(gameObject);
            }

            if (onClick != null)
            {
                onClick(gameObject);
            }
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// onDisable fires once and is then cleared along with onGuide, so both must be assigned
        /// again after the object is re-enabled; the other delegates survive disabling.
        /// </summary>
        private void OnDisable()
        {
            if (onDisable != null) onDisable(gameObject);
            onDisable = null;
            onGuide = null;
        }

        /// <summary>
        /// Only onGuide is cleared here; the other delegates stay attached until the component is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            onGuide = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!operable) return; 
            if (onDown != null)
            {
                onDown(gameObject);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

            if (!operable) return; 
            if (onEnter != null)
            {
                onEnter(gameObject);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!operable) return; 
            if (onExit != null)
            {
                onExit(gameObject);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!operable) return; 
            if (onUp != null)
            {
                onUp(gameObject);
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (!operable) return;
            if (onSelect != null)
            {
                onSelect(gameObject);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!operable) return; 
            if (onDrag != null)
            {
                onDrag(gameObject);
            }
        }

        /// <summary>
        /// The EventSystem sends this every frame while the object is selected, so onUpdateSelect
        /// runs repeatedly rather than once.
        /// </summary>
        public void OnUpdateSelected(BaseEventData eventData)
        {
            if (!operable) return; 
            if (onUpdateSelect != null)
            {
                onUpdateSelect(gameObject);
            }
        }
    }
}
