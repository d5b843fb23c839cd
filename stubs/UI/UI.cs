// Stand-in for UnityEngine.UI (not Unity itself): selectables, toggles and their groups, buttons,
// sliders, scroll views and the canvas raycaster, with the members src/ uses. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal";
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public Transition transition = Transition.ColorTint;
        public AnimationTriggers animationTriggers = new AnimationTriggers();
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        /// <summary>What a click does: nothing for a plain Selectable.</summary>
        internal virtual void Press() { }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.Unregister(this);
                m_Group = value;
                if (value != null && isActiveAndEnabled) value.Register(this);
            }
        }

        /// <summary>A change turns the group's other toggles off, then reports the new value.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // This stub lets the group's last toggle that is on be turned off, unlike Unity,
                // where a group without allowSwitchOff keeps that toggle on.
                if (value && m_Group != null && isActiveAndEnabled) m_Group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Group?.Register(this);
        }

        protected override void OnDisable()
        {
            m_Group?.Unregister(this);
            base.OnDisable();
        }

        internal override void Press() { if (interactable) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] protected List<Toggle> m_Toggles = new List<Toggle>();

        internal void Register(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) => m_Toggles.Remove(toggle);

        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != on) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Press() { if (interactable) onClick.Invoke(); }
    }

    /// <summary>The value stays within minValue..maxValue, whole when wholeNumbers is set; only a
    /// change is reported.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; this.value = m_Value; } }

        public float value
        {
            get => m_Value;
            set
            {
                float v = Math.Min(Math.Max(value, m_MinValue), m_MaxValue);
                if (m_WholeNumbers) v = (float)Math.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public Scrollbar verticalScrollbar;
        float position = 1f;

        /// <summary>1 is the top of the content, 0 the bottom; the scrollbar follows.</summary>
        public float verticalNormalizedPosition
        {
            get => position;
            // This stub only stores the value and moves no content, unlike Unity, which derives
            // the position from the content and viewport bounds and moves the content when it is
            // set.
            set { position = value; if (verticalScrollbar != null) verticalScrollbar.value = value; }
        }
    }

    /// <summary>Something on the canvas that pointer raycasts can hit.</summary>
    public class Graphic : UIBehaviour
    {
        public bool raycastTarget = true;
    }

    /// <summary>A blank panel: the art is missing.</summary>
    public class Image : Graphic { }

    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    /// <summary>Hits every active raycast target under its canvas whose rect holds the point.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Vector2 p = eventData.position;
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
                // This stub treats the rect as centred on the transform's position with sizeDelta
                // as its size, ignoring pivot, anchors, scale and camera, and adds hits in
                // hierarchy order; Unity tests the rect's corners and sorts hits by depth.
                Vector3 c = rt.position;
                Vector2 half = rt.sizeDelta / 2f;
                if (Math.Abs(p.x - c.x) <= half.x && Math.Abs(p.y - c.y) <= half.y)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is set by the host, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
