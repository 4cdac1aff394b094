// Stand-in for Unity's UnityEngine.UI (Graphic, Image, RawImage, Selectable, Button, Toggle, ToggleGroup,
// ScrollRect, layout components, GraphicRaycaster; called members only; no drawing, no layout pass).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Shown instead of <see cref="sprite"/> while set; reads back the sprite shown.</summary>
        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : sprite;
            set => m_OverrideSprite = value;
        }

        /// <summary>How much of a Filled image shows, 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>Clicks are its <see cref="onClick"/> being invoked (by the host or a test).</summary>
    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private ToggleGroup m_Group;
        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        /// <summary>Setting a new value tells the group and then invokes <see cref="onValueChanged"/>.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        /// <summary>The group this toggle belongs to; it is registered with it while enabled.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn && InActiveGroup) m_Group.NotifyToggleOn(this);
                }
            }
        }

        private bool InActiveGroup => m_Group != null && m_Group.isActiveAndEnabled && IsActive();

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            // A group that may not be all off keeps its only toggle that is on, on.
            if (!value && InActiveGroup && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (m_IsOn && InActiveGroup) m_Group.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        private void OnEnable()
        {
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        private void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
        }
    }

    /// <summary>At most one of its enabled toggles is on; without allowSwitchOff, exactly one once any is.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [System.NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        /// <summary>Turns every other toggle of the group off (their callbacks fire when <paramref name="sendCallback"/>).</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other == toggle || !other.isOn) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);

        internal bool AnyOtherOn(Toggle toggle) => m_Toggles.Any(t => t != toggle && t.isOn);

        /// <summary>Leaves one toggle on when several are, and turns the first on when none is and that is not allowed.</summary>
        private void Start()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count > 0) m_Toggles[0].isOn = true;
            Toggle first = m_Toggles.FirstOrDefault(t => t.isOn);
            if (first != null) NotifyToggleOn(first);
        }
    }

    /// <summary>Keeps the scroll position (0..1 per axis, y = 0 at the bottom); content is not moved, as there is no layout pass.</summary>
    public class ScrollRect : UIBehaviour
    {
        private Vector2 m_Position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get => m_Position;
            set => m_Position = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }

        public float verticalNormalizedPosition
        {
            get => m_Position.y;
            set => normalizedPosition = new Vector2(m_Position.x, value);
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    /// <summary>Finds what the pointer is over; there is no pointer input here, so only enabled matters.</summary>
    public class GraphicRaycaster : UIBehaviour { }
}
