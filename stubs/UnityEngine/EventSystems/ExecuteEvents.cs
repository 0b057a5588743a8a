// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces, the event data
// and ExecuteEvents, with which the host (in the EventSystem's place) delivers a pointer event.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Only its type here: the host delivers the events itself.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        /// <summary>
        /// Does nothing here: nothing asks whether an event was used.
        /// </summary>
        public void Use()
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>
        /// Screen position of the pointer.
        /// </summary>
        public Vector2 position { get; set; }

        /// <summary>
        /// Pointer movement since the last event.
        /// </summary>
        public Vector2 delta { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
            (h, data) => h.OnPointerDown((PointerEventData)data);

        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
            (h, data) => h.OnPointerUp((PointerEventData)data);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, data) => h.OnPointerClick((PointerEventData)data);

        public static EventFunction<IDragHandler> dragHandler { get; } =
            (h, data) => h.OnDrag((PointerEventData)data);

        /// <summary>
        /// Calls the handler on every component of the target that implements it (behaviours only
        /// when active and enabled). True when one was called.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            var handlers = target.GetComponents<Component>()
                                 .Where(x => x is T && (!(x is Behaviour b) || b.isActiveAndEnabled))
                                 .Cast<T>()
                                 .ToArray();
            foreach (var handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Length > 0;
        }
    }
}
