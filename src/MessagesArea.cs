/*
 * Holds the conversation panel for one contact. Messages are parented into a content rect and
 * stacked top-down, and after each one the content slides so that the newest message sits at the
 * bottom of the viewport. Messages sent with stack set are held in a queue. A single coroutine
 * reveals them one by one after a delay based on text length and shows a waiting indicator
 * meanwhile. The active setter moves the panel on or off screen and replays a pop-in for the
 * visible messages. While the panel is inactive, new messages add to the contact's unread badge
 * and raise a notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagesArea : MonoBehaviour
{
    /// <summary>
    /// Stores the arguments of a queued addMessage call so that delayCoroutine can replay it later.
    /// </summary>
    private class MessageInfo
    {
        public RectTransform message;
        public TextUpdater.AnchorType anchor;
        public Vector2 delta;
        public List<SpecialMessageFeature> features;
        public Action callback;

        public MessageInfo(RectTransform message, TextUpdater.AnchorType anchor, Vector2 delta,
                           List<SpecialMessageFeature> features, Action callback)
        {
            this.message = message;
            this.anchor = anchor;
            this.delta = delta;
            this.features = features;
            this.callback = callback;
        }
    }

    [SerializeField] private RectTransform m_info;
    [SerializeField] private CanvasGroup m_waitingFeedback;
    [SerializeField] private AudioClip m_clip;
    /// <summary>
    /// When the panel is deactivated while this button is shown, its click is invoked.
    /// </summary>
    [SerializeField] private Button m_hideContactInput;
    private AudioSource m_source;
    
    [SerializeField] private RectTransform m_content;
    private RectTransform m_rectTransform;
    private RectTransform m_scrollRectTransform;
    private ScrollRect m_scrollRect;
    private Scrollbar m_scrollBar;
    private ReceiverRectMoveTo m_moveTo;
    private Contact m_contact;
    private bool m_active;
    
    /// <summary>
    /// The messages that were inside the viewport at the last activation, in child order, for the
    /// staggered pop-in.
    /// </summary>
    private List<RectTransform> m_visibles;
    private List<MessageInfo> m_stack;
    /// <summary>
    /// True while delayCoroutine runs, so that queueing more messages doesn't start a second copy.
    /// </summary>
    private bool m_waiting;

    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_scrollRect = GetComponentInChildren<ScrollRect>();
        m_scrollRectTransform = m_scrollRect.GetComponent<RectTransform>();
        m_scrollBar = GetComponentInChildren<Scrollbar>();
        m_moveTo = m_content.GetComponent<ReceiverRectMoveTo>();
        m_moveTo.setEmpty();
        
        m_content.anchoredPosition3D = Vector3.zero;
        // Content starts empty at the top, and scrolling stays off until the messages outgrow the
        // viewport.
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);
        m_visibles = new List<RectTransform>();
        m_stack = new List<MessageInfo>();
        m_scrollBar.interactable = false;
        m_scrollRect.enabled = false;
        m_waitingFeedback.alpha = 0.0f;
    }

    private void Start()
    {
        // With content height 0, this equals the target that addMessage computes, so the first
        // move starts where the content already is.
        m_content.anchoredPosition = Vector2.down * m_scrollRectTransform.rect.height;
        // Needs a scene object named "fx_source" with an AudioSource.
        m_source = GameObject.Find("fx_source").GetComponent<AudioSource>();
    }

    public RectTransform rectTransform
    {
        get { return m_rectTransform; }
    }
    
    public RectTransform content
    {
        get { return m_content; }
    }

    public Contact contact
    {
        get { return m_contact; }
        set { m_contact = value; }
    }

    public bool active
    {
        get { return m_active; }
        set
        {
            m_active = value;
            // The panel moves to 1.5 widths of the inner scroll viewport to the right.
            m_rectTransform.anchoredPosition = (m_active) ? Vector2.zero : Vector2.right * m_scrollRectTransform.rect.width * 1.5f;
            if(m_active)
            {
                launchAnimation();
                m_contact.removeUnread();
            }
            else if(m_hideContactInput.gameObject.activeSelf)
            {
                m_hideContactInput.onClick.Invoke();
            }
        }
    }

    public void setInfo()
    {
        if(m_info != null)
        {
            m_info.FindChild("icon").GetComponent<Image>().sprite = contact.icon;
            // contact.name is the GameObject name, which ContactsManager sets to the contact name.
            m_info.FindChild("name").GetComponent<Text>().text = contact.name;
            m_info.FindChild("desc").GetComponent<Text>().text = contact.desc;
        }
    }

    public void addMessage(RectTransform message, TextUpdater.AnchorType anchor, Vector2 delta, bool stack,
                           List<SpecialMessageFeature> features, Action callback)
    {
        // Queued messages are hidden, and shown later by delayCoroutine, one at a time; only one
        // coroutine runs per area.
        if(stack)
        {
            message.gameObject.SetActive(false);
            m_stack.Add(new MessageInfo(message, anchor, delta, features, callback));
            
            if(!m_waiting)
                StartCoroutine("delayCoroutine");
            
            return;
        }
        
        message.SetParent(m_content);
        message.anchoredPosition3D = Vector3.zero;
        message.localScale = Vector3.one;
        
        // The message's top goes this far below the top of the content. For example, content 300
        // high with delta.y 10 places it at y -310, and a message 60 high then grows the content
        // to 370.
        int h = (int)m_content.rect.height + (int)delta.y;
        switch(anchor)
        {
            case TextUpdater.AnchorType.Right:
            {
                message.anchorMin = Vector2.one;
                message.anchorMax = Vector2.one;
                message.pivot = Vector2.one;
                message.anchoredPosition = Vector2.down * h;
                break;
            }
            case TextUpdater.AnchorType.Left:
            {
                message.anchorMin = Vector2.up;
                message.anchorMax = Vector2.up;
                message.pivot = Vector2.up;
                message.anchoredPosition = Vector2.down * h;
                break;
            }
            case TextUpdater.AnchorType.Center:
            {
                message.anchorMin = new Vector2(0.5f, 1.0f);
                message.anchorMax = new Vector2(0.5f, 1.0f);
                message.pivot = new Vector2(0.5f, 1.0f);
                message.anchoredPosition = Vector2.down * h;
                break;
            }
        }

        h += (int)message.rect.height;
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
        
        m_moveTo.setEmpty();
        // Aligns the content's bottom with the viewport's bottom: a viewport 500 high and content
        // 370 high give y -130, and content 700 high gives +200.
        m_moveTo.target = Vector2.down * (m_scrollRectTransform.rect.height - m_content.rect.height);
        m_moveTo.play();

        // Scrolling is switched on once the content is taller than the viewport. This method never
        // switches it off again.
        if(m_scrollRectTransform.rect.height < m_content.rect.height)
        {
            m_scrollRect.enabled = true;
            m_scrollBar.interactable = true;
        }
        
        // Each message's current place is recorded as its own pop-in target.
        savePos();
        // Features are applied one frame later by wait, while the callback below runs right away.
        StartCoroutine(wait(features, message));
        
        if(callback != null)
            callback();

        // An inactive panel marks the message unread and raises a notification. Only left-anchored
        // messages play the clip, and only on an active panel.
        if(!m_active)
        {
            m_contact.addUnread();
            NotificationsManager.instance.addNotif(
                                            new Notif("Nouveau Message",
                                                      "Vous avez reçu un message de la part de " + contact.name,
                                                      Resources.Load<Sprite>("Icons/Icone_MESSAGE"),
                                                      Color.white));
        }
        else if(anchor == TextUpdater.AnchorType.Left)
        {
            if(m_clip != null)
                m_source.PlayOneShot(m_clip);
        }
    }
    
    private IEnumerator wait(List<SpecialMessageFeature> features, RectTransform message)
    {
        yield return null;

        for(int i = 0; i < features.Count; i++)
        {
            features[i].apply(message);
        }
    }

    private IEnumerator delayCoroutine()
    {
        m_waiting = true;
        while(m_stack.Count > 0)
        {
            // The true argument is needed because a queued message is deactivated. The wait is
            // secondPerCharacter times the text length: 0.05 × 40 characters is 2 seconds.
            int charNumber = m_stack[0].message.GetComponentInChildren<Text>(true).text.Length;
            
            m_waitingFeedback.alpha = 1.0f;
            yield return new WaitForSeconds(RenviTecSettings.instance.secondPerCharacter * charNumber);
            
            m_stack[0].message.gameObject.SetActive(true);
            // The head of the queue is replayed with stack false, so it is laid out instead of
            // being queued again.
            addMessage(m_stack[0].message, m_stack[0].anchor, m_stack[0].delta, false, m_stack[0].features,
                       m_stack[0].callback);
            m_waitingFeedback.alpha = 0.0f;
            
            // The message is removed only after it is shown, so waitingListIsEmpty stays false
            // during the wait. Messages queued meanwhile are handled by this same loop.
            m_stack.RemoveAt(0);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.6f));
        }
        m_waiting = false;
    }

    private void launchAnimation()
    {
        // The name string is used both to stop and to start the coroutine, so a second activation
        // cancels an unfinished pop-in.
        StopCoroutine("animationCoroutine");
        m_visibles.Clear();
        foreach(RectTransform rect in m_content)
        {
            // Keeps the children whose vertical span overlaps the area that the viewport currently
            // shows. These are pushed right by one viewport width and then slid back one at a
            // time.
            if(rect.anchoredPosition.y - rect.rect.height < -m_content.anchoredPosition.y &&
               rect.anchoredPosition.y > -m_content.anchoredPosition.y - m_scrollRectTransform.rect.height)
            {
                rect.anchoredPosition += Vector2.right * m_scrollRectTransform.rect.width;
                m_visibles.Add(rect);
            }
        }
        StartCoroutine("animationCoroutine");
    }
    
    private IEnumerator animationCoroutine()
    {
        foreach(var item in m_visibles)
        {
            item.gameObject.SendMessage("launchAnimation");
            yield return new WaitForSeconds(RenviTecSettings.instance.delayBetweenPopAnimation);
        }
    }

    private void savePos()
    {
        foreach(Transform item in m_content)
        {
            item.gameObject.SendMessage("savePos");
        }
    }

    public bool waitingListIsEmpty()
    {
        return m_stack.Count == 0;
    }
}
