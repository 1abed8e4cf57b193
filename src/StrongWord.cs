/*
 * A clickable word label whose text colour follows Normal, Highlighted or Pressed. Pressing
 * shrinks the text by 5 percent and going back to normal restores it. The first highlight plays
 * the optional "new" marker and lowers the owning theme's unread count, and click copies the word
 * into the player input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrongWord : MonoBehaviour
{
    public Color normal;
    public Color highlighted;
    public Color pressed;


    public enum States
    {
        Normal,
        Highlighted,
        Pressed
    }

    protected RectTransform m_rectTransform;
    protected Text m_text;
    PlayerInput m_input;
    ReceiverColorTo m_new;

    Theme m_theme;

    protected virtual void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_text = GetComponentInChildren<Text>();
        m_input = GameObject.FindObjectOfType<PlayerInput>();

        setState(States.Normal);

        Transform child = m_rectTransform.FindChild("new");
        if(child != null)
        {
            m_new = child.GetComponent<ReceiverColorTo>();
        }
    }

    public Theme theme { get { return m_theme; } set { m_theme = value; } }
    public RectTransform rectTransform { get { return m_rectTransform; }}
    public Text text { get { return m_text; } }

    public void setState(States state)
    {
        Color color = Color.white;
        switch (state)
        {
            case States.Normal: color = normal; break;
            case States.Highlighted: color = highlighted; break;
            case States.Pressed: color = pressed; break;
        }
        // The current alpha is carried over so a fade on the text is not undone by a state change.
        color.a = m_text.color.a;
        m_text.color = color;
    }

    public void setNormal()
    {
        setState(States.Normal);
        m_text.rectTransform.localScale = Vector3.one;
    }

    public void setHighlighted()
    {
        setState(States.Highlighted);
        if(m_new != null)
        {
            // Zero progress means the marker has not played yet, so each word lowers the unread
            // count once; m_theme must be set whenever a marker exists.
            if (m_new.getProgress() == 0.0f)
            {
                m_new.play();
                m_theme.removeUnread();
            }
        }
    }

    public void setPressed()
    {
        setState(States.Pressed);
        m_text.rectTransform.localScale = Vector3.one - new Vector3(0.05f, 0.05f, 0);
    }

    public void click()
    {
        m_input.field.text = m_text.text;
    }
}
