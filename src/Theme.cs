/*
 * A StrongWord used as a theme tab in the notebook. setup, called after instantiation, reads the
 * name and word set from an XML node and links its WordsList back to it. The tab takes no clicks
 * until show fades it in and enables raycasts. setSelected swaps the visible list and moves the
 * shared selection marker, and the unread badge keeps its count as text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class Theme : StrongWord
{
    /// <summary>
    /// At most one theme is current; setSelected replaces it.
    /// </summary>
    static Theme m_current;
    public static Theme current { get { return m_current; } }

    ReceiverCanvasAlpha m_canvasAlpha;
    WordsList m_list;
    string m_name;
    List<string> m_words;
    bool m_active;
    bool m_focus;
    bool m_visible;

    RectTransform m_selected;

    CanvasGroup m_unread;
    UnityEngine.UI.Text m_numberUnread;

    NonDrawingGraphic m_button;

    protected override void Awake()
    {
        base.Awake();
        m_words = new List<string>();
        m_canvasAlpha = GetComponent<ReceiverCanvasAlpha>();
        m_unread = m_rectTransform.FindChild("unread").GetComponent<CanvasGroup>();
        m_numberUnread = m_unread.GetComponentInChildren<UnityEngine.UI.Text>();
        m_numberUnread.text = "0";
        m_unread.alpha = 0;

        m_button = GetComponent<NonDrawingGraphic>();
        // Hidden tabs ignore clicks until show turns raycasts back on.
        m_button.raycastTarget = false;
    }

    public void setup(XmlNode node, WordsList list, RectTransform selected)
    {
        m_list = list;
        m_list.theme = this;
        m_selected = selected;

        m_name = node["name"].InnerText;
        m_text.text = m_name;

        foreach (XmlNode word in node["words"])
        {
            m_words.Add(word.InnerText);
        }

        gameObject.name = m_name;
    }

    public WordsList list { get { return m_list; } }
    public bool active { get { return m_active; } set { m_active = value; } }
    public bool focus { get { return m_focus; } set { m_focus = value; } }
    public bool visible { get { return m_visible; }}

    public void setSelected()
    {
        if (m_current == this)
        {
            return;
        }
        if (m_current != null)
        {
            m_current.focus = false;
            // The new list is shown from the hide callback, so it appears only after the previous
            // one has hidden; with no current theme it is shown at once.
            m_current.list.hide(true, () =>
                {
                   m_list.show();
                });   
        }
        else
        {
            m_list.show();
        }

        m_current = this;
        focus = true;

        Hashtable options = new Hashtable();
        // The marker keeps its own x and takes this tab's y.
        options.Add("target", new Vector2(m_selected.anchoredPosition.x, m_rectTransform.anchoredPosition.y));
        options.Add("speed", 12f);
        options.Add("curve", AnimationCurve.EaseInOut(0, 0, 1, 1));
        ReceiverRectMoveTo.create(m_selected.gameObject, options);
    }

    public bool contains(string word)
    {
        for(int i = 0; i < m_words.Count; i++)
        {
            // The comparison is an exact, case-sensitive match.
            if(m_words[i] == word)
            {
                return true;
            }
        }
        return false;
    }

    public void addUnread()
    {
        if(m_unread.alpha == 0)
        {
            m_unread.alpha = 1;
        }

        m_numberUnread.text = (int.Parse(m_numberUnread.text) + 1).ToString();
    }

    public void removeUnread()
    {
        // The count lives in the label text and is parsed back; it never goes below zero, and
        // reaching zero hides the badge.
        int unreadCount = int.Parse(m_numberUnread.text) - 1;
        if(unreadCount < 0)
        {
            unreadCount = 0;
        }
        m_numberUnread.text = unreadCount.ToString();

        if(unreadCount == 0)
        {
            m_unread.alpha = 0;
        }
    }

    public void show()
    {
        m_canvasAlpha.play();
        m_button.raycastTarget = true;
        m_visible = true;
    }
}
