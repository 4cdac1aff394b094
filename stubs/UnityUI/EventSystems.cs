// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer event data and handler
// interfaces; called members only).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>The scene's input hub; <see cref="current"/> is null while none is enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        public static EventSystem current => s_Enabled.Count > 0 ? s_Enabled[0] : null;

        private void OnEnable() => s_Enabled.Add(this);
        private void OnDisable() => s_Enabled.Remove(this);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        /// <summary>Screen position in pixels.</summary>
        public Vector2 position { get; set; }
    }
}
