// Stand-in for Unity's UnityEngine.UI controls (engine): Graphic, Text (measured plainly: half the font size a
// Latin character, the full size a CJK one, lines wrapped at its width times the font size), Image, Selectable,
// Button, Toggle and ToggleGroup (Unity's group rules), Slider (clamps, fires on change), Dropdown, ScrollRect,
// Outline. The text enums only type the fields the project copies: their values are never named.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor { }
    public enum FontStyle { }
    public enum HorizontalWrapMode { }
    public enum VerticalWrapMode { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        public float lineSpacing;
        public bool supportRichText;
        public TextAnchor alignment;
        public bool alignByGeometry;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool resizeTextForBestFit;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>
        /// Unity measures with the font's glyph advances. Here, for example, "ab中" at size 14 is 7
        /// + 7 + 14 = 28.
        /// </summary>
        private float Width(string line) => line.Sum(c => c >= 0x2E80 ? fontSize : fontSize / 2f);

        public float preferredWidth => m_Text.Split('\n').Max(Width);

        /// <summary>Lines (wrapped at the rect's width) times the font size.</summary>
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0;
                float width = rectTransform.rect.width;
                return m_Text.Split('\n').Sum(line => width > 0 ? Math.Max(1, (int)Math.Ceiling(Width(line) / width - 1e-4)) : 1) * fontSize;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float m_FillAmount = 1;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        /// <summary>
        /// In Unity a missing sprite gives the default white texture (or the material's main
        /// texture) rather than null as in this stub.
        /// </summary>
        public Texture mainTexture => sprite == null ? null : sprite.texture;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public SpriteState spriteState;

        /// <summary>The target graphic (the Graphic on the same object, as Unity's Awake finds it) as an Image.</summary>
        public Image image => GetComponent<Graphic>() as Image;

        /// <summary>interactable, and no CanvasGroup above it forbids interaction.</summary>
        public bool IsInteractable()
        {
            // Unity stops this walk at a CanvasGroup that has ignoreParentGroups set, while this
            // stub always walks up to the root.
            for (Transform t = transform; interactable && t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // This stub ignores which pointer button was pressed and whether the object is active,
            // while Unity's Button fires only on a left click of an active, interactable object.
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group { set { SetGroup(value, true); } }
        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        /// <summary>Unity's rule: in an active group the last one on stays on; the event fires even then.</summary>
        private void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        private void SetGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            m_Group?.toggles.Remove(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive() && !newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void OnEnable() => SetGroup(m_Group, false);
        private void OnDisable() => SetGroup(null, false);

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, Unity toggles only on a left click of an active object, and this
            // stub checks neither.
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray().Where(t => t != toggle)) other.isOn = false;
        }

        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform handleRect;
        [SerializeField] private float m_MinValue, m_MaxValue = 1, m_Value;

        public float minValue { set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public float value { get { return m_Value; } set { Set(value); } }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
}
