// Stand-in for the engine's UI event system (UnityEngine.EventSystems): UIBehaviour, EventSystem, the pointer
// event data and handler interfaces, and the EventTrigger component (pointer down and up).

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; its life-cycle methods are virtual so a subclass may override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>The current event system: it tracks the selected object; pointer hits are the host's (nothing is over the UI).</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem currentValue;
        GameObject selected;

        public static EventSystem current
        {
            get => Alive(currentValue) ? currentValue : null;
            set => currentValue = value;
        }
        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (currentValue == this) currentValue = null; }

        /// <summary>
        /// Only stores the object in this stub. Unity's EventSystem also sends a deselect event to
        /// the previous selection and a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => selected = go;
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        GameObject press;
        /// <summary>The pressed object; setting a new one remembers the old as lastPress.</summary>
        public GameObject pointerPress
        {
            get => press;
            set { if (press == value) return; lastPress = press; press = value; }
        }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public override string ToString() => $"<b>Position</b>: {position}\n<b>delta</b>: {delta}\n<b>pointerPress</b>: {pointerPress}\n<b>pointerEnter</b>: {pointerEnter}";
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { }
    public interface IPointerExitHandler : IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { }
    public interface IDeselectHandler : IEventSystemHandler { }
    public interface ISubmitHandler : IEventSystemHandler { }

    /// <summary>
    /// Only pointer down and up are defined here, so an EventTrigger in this stub reacts to just
    /// those two. Unity's enum also covers enter, exit, click, drag, scroll, select, submit and
    /// other events, with matching handlers on EventTrigger.
    /// </summary>
    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    /// <summary>Calls the callbacks of its entries for the pointer event of their type, in the order added.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public TriggerEvent callback = new TriggerEvent();
        }

        public System.Collections.Generic.List<Entry> triggers { get; set; } = new System.Collections.Generic.List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }
}
