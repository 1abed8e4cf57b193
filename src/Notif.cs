/*
 * Plain data holder for one notification: title, body text, icon and text colour, with text
 * writable so NotificationsManager can swap in the regex-processed version.
 */
using UnityEngine;

public class Notif
{
    string m_title;
    string m_text;
    Sprite m_icon;
    public Color m_textColor;

    public Notif(string title, string text, Sprite icon, Color textColor)
    {
        m_title = title;
        m_text = text;
        m_icon = icon;
        m_textColor = textColor;
    }

    #region getter/setter
    public string title { get { return m_title; } }
    public string text { get { return m_text; } set { m_text = value; } }
    public Sprite icon { get { return m_icon; } }
    public Color textColor { get { return m_textColor; } }
    #endregion
}
