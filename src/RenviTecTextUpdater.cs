/*
 * Central entry for adding chat messages. The first addMessage targets the current contact's
 * messages area and does nothing if there is no current contact. The second runs RegexManager over
 * the text to collect special features. Unless the message comes from System, it appends the
 * Timeline date in small rich-text size. It then has the MessageCreator found in Start build the
 * message under the area's content and passes it to the area with its anchor type, size delta, PNJ
 * flag, features and callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenviTecTextUpdater : MonoBehaviour
{
    public enum From
    {
        Player,
        PNJ,
        System
    }

    static RenviTecTextUpdater m_instance;

    MessageCreator m_creator;

    public static RenviTecTextUpdater instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<RenviTecTextUpdater>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[TEXT_UPDATER]").AddComponent<RenviTecTextUpdater>();
                }
            }

            return m_instance;
        }
    }

    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
        else if(m_instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
    }

    void Start()
    {
        m_creator = GameObject.FindObjectOfType<MessageCreator>();
    }

    public void addMessage(string text, string tiles, From from, System.Action callback = null)
    {
        if(Contact.current == null)
        {
            return;
        }
        addMessage(Contact.current.messagesArea, text, tiles, from, callback);
    }

    public void addMessage(MessagesArea area, string text, string tiles, From from, System.Action callback = null)
    {
        if(string.IsNullOrEmpty(text))
        {
            // Empty or null text creates no message, and the callback is never invoked.
            return;
        }

        List<SpecialMessageFeature> regExpFeature = new List<SpecialMessageFeature>();
        text = RegexManager.instance.regularExpressionTreatment(text, ref regExpFeature);

        if(from != From.System)
        {
           text += "<size=12>\n\n" + Timeline.instance.getDate() + "</size>";
        }

        Vector2 delta;
        TextUpdater.AnchorType anchorType;
        RectTransform messageRectTransform = m_creator.createMessageOfType(null, area.content, "message", tiles, text, out delta, out anchorType);

        area.addMessage(messageRectTransform, anchorType, delta, from == From.PNJ, regExpFeature, callback);
    }
}
