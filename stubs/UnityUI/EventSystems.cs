// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer event data and handler
// interfaces; called members only).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components, with Unity's messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>The scene's input hub; <see cref="current"/> is null while none is enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        public static EventSystem current
        {
            get => s_Enabled.Count > 0 ? s_Enabled[0] : null;
            set
            {
                if (value == null || !s_Enabled.Remove(value)) return;
                s_Enabled.Insert(0, value);
            }
        }

        protected override void OnEnable() => s_Enabled.Add(this);
        protected override void OnDisable() => s_Enabled.Remove(this);
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
        public bool used { get; private set; }
        public void Use() => used = true;
        public void Reset() => used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; }
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position in pixels.</summary>
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
        public int clickCount { get; set; } = 1;
        public int pointerId { get; set; } = -1;
    }
}
