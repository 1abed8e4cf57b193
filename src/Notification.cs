/*
 * Fills a notification widget from a Notif. Awake caches the icon, title, date and text children
 * and a scene AudioSource named fx_source. setup then copies the Notif's values, gives all three
 * labels its colour, stamps the current Timeline date and plays the optional clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    [SerializeField]
    AudioClip m_clip;
    AudioSource m_source;

    RectTransform m_rectTransform;
    Image m_icon;
    Text m_title;
    Text m_date;
    Text m_text;

    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_icon = m_rectTransform.FindChild("icon").GetComponent<Image>();
        m_title = m_rectTransform.FindChild("title").GetComponent<Text>();
        m_date = m_rectTransform.FindChild("date").GetComponent<Text>();
        m_text = m_rectTransform.FindChild("text").GetComponent<Text>();
        m_source = GameObject.Find("fx_source").GetComponent<AudioSource>();
    }

    public RectTransform rectTransform { get { return m_rectTransform; } }

    public void setup(Notif notif)
    {
        m_icon.sprite = notif.icon;
        m_title.text = notif.title;
        m_title.color = notif.textColor;
        m_text.text = notif.text;
        m_text.color = notif.textColor;
        m_date.text = Timeline.instance.getDate();
        m_date.color = notif.textColor;

        // With no clip assigned, the notification appears silently.
        if(m_clip != null)
        {
            m_source.PlayOneShot(m_clip);
        }
    }
}
