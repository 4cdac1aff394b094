// Stand-in for Unity's UnityEngine.UI (Graphic, Image, RawImage, Selectable, Button, Toggle, ToggleGroup,
// ScrollRect, layout components, GraphicRaycaster) and UnityEngine.Canvas (called members only; no drawing,
// no layout pass).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Shown instead of <see cref="sprite"/> while set; reads back the sprite shown.</summary>
        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : sprite;
            set => m_OverrideSprite = value;
        }

        public Type type { get; set; }
        public bool preserveAspect { get; set; }

        /// <summary>How much of a Filled image shows, 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        /// <summary>Interactable, and no CanvasGroup above it (itself included) turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click on an active, interactable button invokes <see cref="onClick"/>.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private ToggleGroup m_Group;
        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Shown (enabled) while the toggle is on, e.g. a check mark.</summary>
        public Graphic graphic { get; set; }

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
            if (graphic != null) graphic.enabled = m_IsOn;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            if (m_Group != null) m_Group.RegisterToggle(this);
            if (graphic != null) graphic.enabled = m_IsOn;
        }

        protected override void OnDisable()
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

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);

        public Toggle GetFirstActiveToggle() => m_Toggles.FirstOrDefault(t => t.isOn);

        internal bool AnyOtherOn(Toggle toggle) => m_Toggles.Any(t => t != toggle && t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            allowSwitchOff = keep;
        }

        /// <summary>Leaves one toggle on when several are, and turns the first on when none is and that is not allowed.</summary>
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count > 0) m_Toggles[0].isOn = true;
            Toggle first = GetFirstActiveToggle();
            if (first != null) NotifyToggleOn(first);
        }

        protected override void Start() => EnsureValidState();
    }

    /// <summary>Keeps the scroll position (0..1 per axis, y = 0 at the bottom); content is not moved, as there is no layout pass.</summary>
    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_Position = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get => m_Position;
            set
            {
                var clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (clamped.x == m_Position.x && clamped.y == m_Position.y) return;
                m_Position = clamped;
                onValueChanged.Invoke(m_Position);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_Position.x;
            set => normalizedPosition = new Vector2(value, m_Position.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_Position.y;
            set => normalizedPosition = new Vector2(m_Position.x, value);
        }

        public void StopMovement() => velocity = Vector2.zero;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    /// <summary>While disabled, the graphics of its canvas take no pointer input.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }
}
