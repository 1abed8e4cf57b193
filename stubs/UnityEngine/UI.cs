// Stand-in for the Unity engine (not Unity itself): the UI components the game's scripts use.
// Texts are laid out plainly (each character half the font size wide, lines 1.2 font sizes high,
// rich-text tags taking no room), which is what preferred sizes and the layout generator report.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public float height;
        public float topY;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public class TextGenerator
    {
        public readonly List<UILineInfo> lines = new List<UILineInfo>();
        public readonly List<UICharInfo> characters = new List<UICharInfo>();
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>What a pointer event of this kind on this object does.</summary>
        public void execute(EventTriggerType id, PointerEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID == id) e.callback.Invoke(eventData);
            }
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { if (current == null) current = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the new selection and returns quietly on a nested call; Unity's
            // EventSystem logs an error on a nested call, returns early when the object is already
            // selected, and sends deselect and select events to the old and new objects, none of
            // which happens here.
            if (alreadySelecting) return;
            alreadySelecting = true;
            currentSelectedGameObject = selected;
            alreadySelecting = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;

        /// <summary>
        /// Setting color only stores it here; Unity's Graphic also calls SetVerticesDirty when the
        /// new color differs, so a color change alone never adds this graphic to
        /// Engine.s_dirtyGraphics in this stub.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public void SetVerticesDirty() { Engine.s_dirtyGraphics.Add(this); }

        protected virtual void OnEnable() { SetVerticesDirty(); }

        internal void rebuild() { OnPopulateMesh(new VertexHelper()); }

        protected virtual void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }
    }

    public class MaskableGraphic : Graphic { }

    /// <summary>Clips its children to its rect: the host does not show what lies wholly outside it.</summary>
    public class RectMask2D : UIBehaviour { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        public int fontSize = 14;
        public bool supportRichText = true;
        public TextAnchor alignment;
        [NonSerialized] TextGenerator m_layout;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        public float lineHeight { get { return fontSize * 1.2f; } }

        public TextGenerator cachedTextGeneratorForLayout
        {
            get
            {
                if (m_layout == null) m_layout = layout(rectTransform.rect.width);
                return m_layout;
            }
        }

        /// <summary>Widest line when nothing wraps.</summary>
        public float preferredWidth
        {
            get
            {
                float max = 0f;
                foreach (UILineInfo line in layout(0f).lines) max = Math.Max(max, line.topY);
                return max;
            }
        }

        /// <summary>Height of the text wrapped in this rect's width.</summary>
        public float preferredHeight
        {
            get { return layout(rectTransform.rect.width).lines.Count * lineHeight; }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
            m_layout = layout(rectTransform.rect.width);
        }

        float charWidth(char c) { return fontSize * 0.5f; }

        /// <summary>
        /// Greedy word wrap. Each character gets a UICharInfo (tags width 0); each line a
        /// UILineInfo whose topY is reused here to carry the line's width for preferredWidth.
        /// </summary>
        TextGenerator layout(float width)
        {
            TextGenerator g = new TextGenerator();
            string s = m_Text;
            float[] widths = new float[s.Length];
            bool inTag = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (supportRichText && s[i] == '<' && s.IndexOf('>', i) > 0) inTag = true;
                widths[i] = inTag || s[i] == '\n' ? 0f : charWidth(s[i]);
                if (s[i] == '>') inTag = false;
            }
            int lineStart = 0;
            float x = 0f;
            int lastSpace = -1;
            List<int> starts = new List<int> { 0 };
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\n')
                {
                    starts.Add(i + 1);
                    lineStart = i + 1;
                    x = 0f;
                    lastSpace = -1;
                    continue;
                }
                if (s[i] == ' ') lastSpace = i;
                x += widths[i];
                if (width > 0f && x > width && i > lineStart && s[i] != ' ')
                {
                    int breakAt = lastSpace > lineStart ? lastSpace + 1 : i;
                    starts.Add(breakAt);
                    lineStart = breakAt;
                    lastSpace = -1;
                    x = 0f;
                    for (int j = breakAt; j <= i; j++) x += widths[j];
                }
            }
            float cursor = 0f;
            int line = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (line + 1 < starts.Count && i == starts[line + 1])
                {
                    line++;
                    cursor = 0f;
                }
                g.characters.Add(new UICharInfo { cursorPos = new Vector2(cursor, -line * lineHeight), charWidth = widths[i] });
                cursor += widths[i];
            }
            if (s.Length == 0) starts.Clear();
            for (int l = 0; l < starts.Count; l++)
            {
                int end = l + 1 < starts.Count ? starts[l + 1] : s.Length;
                float w = 0f;
                for (int i = starts[l]; i < end; i++) w += widths[i];
                g.lines.Add(new UILineInfo { startCharIdx = starts[l], height = lineHeight, topY = w });
            }
            return g;
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Unlike Unity, where a parent CanvasGroup with interactable false also makes a Selectable
        /// non-interactable, this stub ignores CanvasGroup and checks only its own flag and
        /// isActiveAndEnabled.
        /// </summary>
        public bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        void Awake()
        {
            if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A pointer click: only an interactable, active button reacts.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored; Unity's Button reacts only to a left-button click.
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = string.Empty;
        public Text textComponent;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Typing: the text is replaced as a player types it, then editing ends (Enter).</summary>
        public void type(string value)
        {
            Select();
            text = value;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public Scrollbar verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>1 at the top of the content, 0 at its bottom.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float range = content.rect.height - ((RectTransform)transform).rect.height;
                return range <= 0f ? 1f : 1f - content.anchoredPosition.y / range;
            }
            set
            {
                float range = Math.Max(0f, content.rect.height - ((RectTransform)transform).rect.height);
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1f - Mathf.Clamp01(value)) * range);
                // Fires onValueChanged at once, with the argument as given before clamping and
                // even when the content does not move; Unity's ScrollRect raises it later, and
                // only when the position has actually changed.
                onValueChanged.Invoke(new Vector2(0f, value));
            }
        }

        /// <summary>A drag of the content by delta units (up is positive), as the player scrolls.</summary>
        public void scroll(float delta)
        {
            if (!enabled) return;
            float range = Math.Max(0f, content.rect.height - ((RectTransform)transform).rect.height);
            float y = Mathf.Clamp(content.anchoredPosition.y + delta, 0f, range);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
            onValueChanged.Invoke(new Vector2(0f, verticalNormalizedPosition));
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
        public float size = 1f;
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
        }
    }
}
