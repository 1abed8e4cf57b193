/*
 * Shows notifications as a vertical stack inside a scrollable panel. addNotif takes a pooled
 * notification object and runs its text through RegexManager, turning hyperlink features into
 * button actions. It places the entry below the existing ones and slides it in from the right.
 * Once the stack outgrows the panel, it enables scrolling and moves the content so the newest
 * entry shows. Awake caches the content and its ReceiverRectMoveTo and keeps scrolling disabled
 * until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NotificationsManager : MonoBehaviour
{
    static NotificationsManager m_instance;

    RectTransform m_rectTransform;
    ScrollRect m_scrollRect;
    RectTransform m_content;

    ReceiverRectMoveTo m_moveTo;

    public static NotificationsManager instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<NotificationsManager>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[NOTIFICATIONS]").AddComponent<NotificationsManager>();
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
        m_rectTransform = GetComponent<RectTransform>();
        m_scrollRect = GetComponent<ScrollRect>();
        m_content = m_rectTransform.FindChild("content").GetComponent<RectTransform>();
        m_moveTo = m_content.GetComponent<ReceiverRectMoveTo>();

        m_scrollRect.enabled = false;
    }

    private void Start()
    {
        // Content starts at zero height because addNotif reads that height as the y offset for the
        // next entry.
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        m_content.anchoredPosition = Vector2.zero;
    }

    public void addNotif(Notif notif)
    {
        GameObject obj = ObjectsPooler.instance.instantiate("notification");
        Notification notification = obj.GetComponent<Notification>();
        notification.rectTransform.SetParent(m_content);
        notification.rectTransform.anchoredPosition3D = Vector3.zero;
        notification.rectTransform.localScale = Vector3.one;

        List<SpecialMessageFeature> regExpFeature = new List<SpecialMessageFeature>();
        notif.text = RegexManager.instance.regularExpressionTreatment(notif.text, ref regExpFeature);
        notification.setup(notif);

        for (int i = 0; i < regExpFeature.Count; i++)
        {
            if(regExpFeature[i].feature == SpecialMessageFeature.Features.HyperLink)
            {
                Button btn = notification.GetComponent<Button>();
                btn.interactable = true;
                string link = (string)regExpFeature[i].parameters[0];
                // Every hyperlink feature adds its own listener, and each lambda captures its own
                // copy of the link.
                btn.onClick.AddListener(() =>
                    {
                        Application.OpenURL(link);
                    });
            }
        }

        int contentHeight = (int)m_content.rect.height;
        notification.rectTransform.anchoredPosition = Vector2.down * contentHeight;
        // With notifOffset 15, an 80-unit entry into empty content lands at y 0 and grows the
        // content to 95; the next one lands at y -95.
        contentHeight += (int)notification.rectTransform.rect.height + RenviTecSettings.instance.notifOffset;

        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);

        Hashtable options = new Hashtable();
        options.Add("target", notification.rectTransform.anchoredPosition);
        options.Add("speed", 3f);
        options.Add("curve", RenviTecSettings.instance.contactPopCurve);
        // The slot was already stored as the target, so shifting right by the panel width makes
        // the entry slide in from the right edge.
        notification.rectTransform.anchoredPosition += Vector2.right * m_rectTransform.rect.width;
        ReceiverRectMoveTo.create(notification.gameObject, options);
        if (m_rectTransform.rect.height < m_content.rect.height)
        {
            m_scrollRect.enabled = true;
            m_moveTo.setEmpty();
            // Aligns the content's bottom with the panel: 380 of content in a 300 viewport gives a
            // target y of 80.
            m_moveTo.target = Vector2.up * (m_content.rect.height - m_rectTransform.rect.height);
            m_moveTo.play();
        }
    }
}
