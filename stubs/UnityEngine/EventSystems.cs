// Stand-in for Unity's UnityEngine.EventSystems (engine): the pointer handler interfaces, the event data and
// UIBehaviour. The pointer events are sent by Engine.Click, Engine.PointerDown and the others; drag and select
// events are never sent, so their handler interfaces are empty.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { }
    public interface IUpdateSelectedHandler : IEventSystemHandler { }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }
}
