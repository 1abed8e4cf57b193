using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds or refills message bubbles. A tiles type says where a bubble is anchored, how wide it
/// may grow, its text size and colours, and the spacing kept above (x) and below (y) it.
/// </summary>
public class MessageCreator : MonoBehaviour
{
    [System.Serializable]
    public class TilesType
    {
        public string name;
        public TextUpdater.AnchorType anchor;
        public float maxWidth;
        public int fontSize;
        public Color background;
        public Color textColor;
        public Vector2 spacing;
    }

    /// <summary>
    /// delta is the type's spacing; ySize is the measured bubble height, cut to an int.
    /// </summary>
    public struct Info
    {
        public Vector2 delta;
        public int ySize;
    }

    /// <summary>
    /// The first type is used for any name that is not listed.
    /// </summary>
    public TilesType[] types = new TilesType[]
    {
        newType("Test", TextUpdater.AnchorType.Left, 600f, 28, new Color(1f, 1f, 1f), Color.black, new Vector2(10f, 10f)),
        newType("Player", TextUpdater.AnchorType.Right, 420f, 20, new Color(0.2f, 0.5f, 0.9f), Color.white, new Vector2(8f, 8f)),
        newType("Contact", TextUpdater.AnchorType.Left, 420f, 20, new Color(0.9f, 0.9f, 0.9f), Color.black, new Vector2(8f, 8f)),
        newType("Info", TextUpdater.AnchorType.Center, 500f, 16, new Color(0f, 0f, 0f, 0f), Color.grey, new Vector2(12f, 12f)),
        newType("Neutral", TextUpdater.AnchorType.Center, 700f, 24, new Color(0f, 0f, 0f, 0.6f), Color.white, new Vector2(16f, 16f)),
    };
    /// <summary>
    /// Inset on every side: measure wraps text at maxWidth minus twice this and adds twice it back,
    /// so a Player bubble wraps at 420 - 24 = 396.
    /// </summary>
    public float padding = 12f;

    private ExtendedText m_measure;

    private static TilesType newType(string name, TextUpdater.AnchorType anchor, float maxWidth, int fontSize, Color background, Color textColor, Vector2 spacing)
    {
        TilesType type = new TilesType();
        type.name = name;
        type.anchor = anchor;
        type.maxWidth = maxWidth;
        type.fontSize = fontSize;
        type.background = background;
        type.textColor = textColor;
        type.spacing = spacing;
        return type;
    }

    private void Awake()
    {
        // The measuring text is an inactive child, so it never shows; getInfo relies on it
        // existing, so Awake must run first.
        m_measure = new GameObject("measure").AddComponent<ExtendedText>();
        m_measure.rectTransform.SetParent(transform);
        m_measure.gameObject.SetActive(false);
    }

    private TilesType getType(string tiles)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].name == tiles)
            {
                return types[i];
            }
        }
        // A null or unlisted name falls back to types[0].
        return types[0];
    }

    /// <summary>
    /// Lays the text out in the type's width: returns the bubble's size.
    /// </summary>
    private Vector2 measure(TilesType type, string text, Text target)
    {
        target.fontSize = type.fontSize;
        target.text = text;
        // Min keeps a short text's own width and caps a long one at the inner width; the height is
        // read after the final width is set. Player example: preferred 100 gives a 124-wide
        // bubble, preferred 900 gives 396 plus 24, which is 420.
        target.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, type.maxWidth - 2f * padding);
        float width = Mathf.Min(target.preferredWidth, type.maxWidth - 2f * padding);
        target.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        return new Vector2(width + 2f * padding, target.preferredHeight + 2f * padding);
    }

    public Info getInfo(string tiles, string text)
    {
        TilesType type = getType(tiles);
        Info info = new Info();
        info.delta = type.spacing;
        // The cast truncates, so a height of 57.8 becomes 57.
        info.ySize = (int)measure(type, text, m_measure).y;
        return info;
    }

    /// <summary>
    /// Refills message when given (its text child is kept, its images made anew), else builds a
    /// new one under parent. Returns null for an empty text.
    /// </summary>
    public RectTransform createMessageOfType(GameObject message, RectTransform parent, string name, string tiles, string text, out Vector2 delta, out TextUpdater.AnchorType anchor)
    {
        TilesType type = getType(tiles);
        delta = type.spacing;
        anchor = type.anchor;
        // delta and anchor are set before this check, so the out values hold the type's even when
        // null is returned.
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        if (message == null)
        {
            message = new GameObject(name);
            if (parent != null)
            {
                message.transform.SetParent(parent);
            }
            // Only a newly built message gets these components.
            message.AddComponent<FlowMessage>();
            message.AddComponent<ReceiverRectMoveTo>();
            message.AddComponent<MessagesAnimation>();
        }
        message.name = name;
        RectTransform rT = message.GetComponent<RectTransform>();
        rT.localScale = Vector3.one;

        Image background = message.GetComponent<Image>();
        if (background == null)
        {
            background = message.AddComponent<Image>();
        }
        // A pooled message may have shown a picture before.
        background.sprite = null;
        background.color = type.background;

        ExtendedText textUI = message.GetComponentInChildren<ExtendedText>(true);
        if (textUI == null)
        {
            textUI = new GameObject("text").AddComponent<ExtendedText>();
            textUI.rectTransform.SetParent(rT);
        }
        textUI.color = type.textColor;
        Vector2 size = measure(type, text, textUI);

        // An extra_parent found among the direct children keeps its Image's existing colour; the
        // type's background is only applied when the Image is added.
        Transform extra = rT.FindChild("extra_parent");
        if (extra == null)
        {
            extra = new GameObject("extra_parent").transform;
            extra.SetParent(rT);
        }
        if (extra.GetComponent<Image>() == null)
        {
            extra.gameObject.AddComponent<Image>().color = type.background;
        }

        // Stretching the text over the bubble with a sizeDelta of -2 * padding leaves it exactly
        // the width it was measured at.
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        RectTransform textRect = textUI.rectTransform;
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.pivot = new Vector2(0.5f, 0.5f);
        textRect.sizeDelta = Vector2.one * (-2f * padding);
        textRect.anchoredPosition3D = Vector3.zero;
        textRect.localScale = Vector3.one;
        return rT;
    }
}
