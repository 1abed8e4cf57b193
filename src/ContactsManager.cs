/*
 * Builds the contact list at Start from an XML resource. For each node it instantiates one contact
 * prefab and one messages-area prefab, links them, and parents them under this object and
 * messagesContainer. It then sorts the entries by first word, stacks them with reorganize and
 * selects the first visible one. Later calls reuse the same layout pass: search filters through
 * Contact.active, unhideContact reveals a hidden entry with a slide-in, hideAllContacts keeps one
 * entry, and focusContact scrolls the list. A single instance is kept through the instance getter
 * and Awake.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ContactsManager : MonoBehaviour
{
    /// <summary>
    /// Returned by the instance getter, which first looks in the scene and then creates a new
    /// object. Awake destroys later duplicates.
    /// </summary>
    private static ContactsManager m_instance;
    
    public GameObject template;
    public GameObject messagesTemplate;
    public RectTransform messagesContainer;
    private Contact[] m_contacts;
    private RectTransform m_rectTransform;
    private ScrollRect m_scrollRect;
    private RectTransform m_scrollRectTransform;
    
    public static ContactsManager instance
    {
        get 
        {
            if(m_instance == null)
            {
                m_instance = FindObjectOfType<ContactsManager>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[CONTACS]").AddComponent<ContactsManager>();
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
            // The return stops a duplicate from running the rest of the setup.
            DestroyImmediate(gameObject);
            return;
        }
        
        m_rectTransform = GetComponent<RectTransform>();
        // This object must sit under a ScrollRect. The width and height of that ScrollRect are
        // used for off-screen offsets and for scroll limits.
        m_scrollRect = GetComponentInParent<ScrollRect>();
        m_scrollRectTransform = m_scrollRect.GetComponent<RectTransform>();
    }

    private void Start()
    {
        createContacts();
    }

    private void createContacts()
    {
        TextAsset asset = (TextAsset)Resources.Load("Data/RenviTec/contacts");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);

        XmlNode contacts = doc.SelectSingleNode("/contacts");
        // Every child node of the root becomes a contact, so the array length equals the child
        // count.
        m_contacts = new Contact[contacts.ChildNodes.Count];
        int i = 0;

        //Instanciation
        foreach(XmlNode node in contacts)
        {
            GameObject contactObject = Instantiate<GameObject>(template);
            m_contacts[i] = contactObject.GetComponent<Contact>();
            GameObject areaObject = Instantiate<GameObject>(messagesTemplate);
            // setData runs right after Instantiate and before the contact's Start. Start can
            // therefore read hide and file when it decides whether to load punchlines.
            m_contacts[i].setData(node, areaObject.GetComponent<MessagesArea>());
            
            // getContact, unhideContact and focusContact compare Component.name, which is this
            // GameObject name.
            m_contacts[i].gameObject.name = m_contacts[i].contactName;
            m_contacts[i].rectTransform.SetParent(m_rectTransform);
            m_contacts[i].rectTransform.anchoredPosition3D = Vector3.zero;
            m_contacts[i].rectTransform.localScale = Vector3.one;
            // Deactivated entries are skipped by reorganize, search and the initial selection
            // until unhideContact turns them on.
            if(m_contacts[i].hide)
                m_contacts[i].gameObject.SetActive(false);
            
            m_contacts[i].messagesArea.name = m_contacts[i].contactName;
            m_contacts[i].messagesArea.rectTransform.SetParent(messagesContainer);
            m_contacts[i].messagesArea.rectTransform.anchoredPosition3D = Vector3.zero;
            m_contacts[i].messagesArea.rectTransform.localScale = Vector3.one;
            // The area is sized to fill messagesContainer in both directions.
            m_contacts[i].messagesArea.rectTransform.SetSizeWithCurrentAnchors(
                                            RectTransform.Axis.Vertical, messagesContainer.rect.height);
            m_contacts[i].messagesArea.rectTransform.SetSizeWithCurrentAnchors(
                                            RectTransform.Axis.Horizontal, messagesContainer.rect.width);
            // The false branch of the setter only moves the area away and never reads the contact,
            // which is linked on the next line.
            m_contacts[i].messagesArea.active = false;
            
            m_contacts[i].messagesArea.contact = m_contacts[i];
            // Must come after the contact is assigned, because setInfo reads the contact's icon,
            // name and desc.
            m_contacts[i].messagesArea.setInfo();
            
            i++;
        }
        
        //Sorting
        for(int j = 0; j < m_contacts.Length; j++)
        {
            // For each slot j, the loop swaps in any later entry whose first word sorts lower, so
            // slot j ends up holding the lowest entry of the remaining ones. Names that share a
            // prefix, such as "Al" and "Alice", count as equal.
            for(int k = j; k < m_contacts.Length; k++)
            {
                if(alphabeticOrder(m_contacts[k].gameObject.name.Split(' ')[0], 
                                   m_contacts[j].gameObject.name.Split(' ')[0]))
                {
                    Contact tmp = m_contacts[j];
                    m_contacts[j] = m_contacts[k];
                    m_contacts[k] = tmp;
                }
            }
        }

        // Without animation, every visible entry is placed directly at its slot.
        reorganize();

        // Selects the first visible entry in sorted order. If all entries are hidden, nothing is
        // selected.
        for(int j = 0; j < m_contacts.Length; j++)
        {
            if(m_contacts[j].gameObject.activeSelf)
            {
                m_contacts[j].onClick();
                break;
            }
        }
    }

    /// <summary>
    /// Returns true only when the first differing character of a has a lower char code than the one
    /// in b. Equal strings, or one string being a prefix of the other, give false. Because char
    /// codes are compared, "Zoe" sorts before "adam" ('Z' is 90, 'a' is 97).
    /// </summary>
    private bool alphabeticOrder(string a, string b)
    {
        for(int i = 0; i < a.Length && i < b.Length; i++)
        {
            if(a[i] != b[i])
                return (a[i] < b[i]);
        }
        
        return false;
    }

    /// <summary>
    /// Hidden entries are also searched. Returns null when no GameObject name matches.
    /// </summary>
    public Contact getContact(string name)
    {
        for(int i = 0; i < m_contacts.Length; i++)
        {
            if(m_contacts[i].name == name)
                return m_contacts[i];
        }
        
        return null;
    }

    /// <summary>
    /// Entries that are already hidden are also deactivated. kept itself isn't activated here.
    /// </summary>
    public void hideAllContacts(Contact kept)
    {
        for(int i = 0; i < m_contacts.Length; i++)
        {
            if(m_contacts[i] != kept)
            {
                m_contacts[i].gameObject.SetActive(false);
            }
        }
        // Any active contact's name matches kept, so the passed contact stays visible and moves to
        // the top.
        reorganize();
    }

    /// <summary>
    /// Acts only on the first entry with this name that is currently inactive; revealing a visible
    /// entry does nothing. The punchlines skipped in Contact.Start for hidden entries are loaded
    /// here.
    /// </summary>
    public void unhideContact(string name)
    {
        for(int i = 0; i < m_contacts.Length; i++)
        {
            if(m_contacts[i].name == name && !m_contacts[i].gameObject.activeSelf)
            {
                NotificationsManager.instance.addNotif(new Notif("Nouveau Contact",
                                                                 "Vous avez un nouveau contact : " + name,
                                                                 Resources.Load<Sprite>("Icons/Logo_CONTACT"),
                                                                 Color.white));
                unhideAnimation(m_contacts[i]);
                m_contacts[i].lines.loadPunchlines(m_contacts[i].file);
                break;
            }
        }
    }

    private void unhideAnimation(Contact c)
    {
        c.gameObject.SetActive(true);
        // The other entries slide to their new slots, while c jumps straight to its slot so that
        // its final position can be captured below.
        reorganize(true, c);
        focusContact(c);

        Hashtable ht = new Hashtable();
        // The target is read before the shift two lines below, so the move brings c back from the
        // right into its slot after the 0.5 delay.
        ht.Add("target", c.rectTransform.anchoredPosition);
        ht.Add("speed", 2.8f);
        ht.Add("curve", RenviTecSettings.instance.contactPopCurve);
        ht.Add("delay", 0.5f);
        
        c.rectTransform.anchoredPosition += Vector2.right * m_scrollRectTransform.rect.width;
        ReceiverRectMoveTo.create(c.gameObject, ht);
        
        RenviTecTextUpdater.instance.addMessage(c.messagesArea, "Contact ajouté : " + Timeline.instance.getDate(), 
                                                "Info", RenviTecTextUpdater.From.System, null);
    }

    /*The "animate" parameter says if we want an animation for all contacts
     *The "placedDirectly" parameter says if we don't want an animation for an unique contact*/
    private void reorganize(bool animate = false, Contact placedDirectly = null)
    {
        int totalHeight = 0;
        for(int i = 0; i < m_contacts.Length; i++)
        {
            if(!m_contacts[i].gameObject.activeSelf)
                continue;
            
            if(!m_contacts[i].active)
            {
                // The entry is moved one viewport width further right from wherever it already is,
                // and it takes no slot.
                m_contacts[i].rectTransform.anchoredPosition += Vector2.right * m_scrollRectTransform.rect.width;
            }
            else
            {
                if(!animate || m_contacts[i] == placedDirectly)
                {
                    m_contacts[i].rectTransform.anchoredPosition = new Vector2(0.0f, -totalHeight); 
                }
                else
                {
                    Hashtable ht = new Hashtable();
                    // The offset from the current position to the slot is passed, not the slot
                    // itself.
                    ht.Add("target", new Vector2(0.0f, -totalHeight) - m_contacts[i].rectTransform.anchoredPosition);
                    ht.Add("speed", 5.0f);
                    ht.Add("curve", AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
                    ReceiverRectMoveAdd.create(m_contacts[i].gameObject, ht);
                }
                
                // For example, with rows 80 high and contactOffset 10, the rows land at y 0, -90
                // and -180, and the list height becomes 270, which includes a trailing gap. The
                // height is truncated to an int.
                totalHeight += (int)m_contacts[i].rectTransform.rect.height + RenviTecSettings.instance.contactOffset;
            }
        }
        
        // Sizing the list to the stacked height limits scrolling to the visible entries.
        m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
    }

    public void search(string value)
    {
        for(int i = 0; i < m_contacts.Length; i++)
        {
            if(!m_contacts[i].gameObject.activeSelf)
                continue;

            // A null or empty search marks every visible entry active again.
            m_contacts[i].active = string.IsNullOrEmpty(value) || match(m_contacts[i], value);
        }
        
        reorganize();
        // The list scrolls back to the top after each search.
        m_rectTransform.anchoredPosition = Vector2.zero;
    }

    private bool match(Contact contact, string pattern)
    {
        // Escaping makes the search text literal. It must start the name or desc, or follow a
        // space, in any letter case: "lo" matches "Ana Lopez" but not "Carlos".
        string escaped = Regex.Escape(pattern);
        return (Regex.IsMatch(contact.gameObject.name, "(^| )"+escaped, RegexOptions.IgnoreCase) || 
                Regex.IsMatch(contact.desc, "(^| )"+escaped, RegexOptions.IgnoreCase));
    }
    
    public void focusContact(Contact c)
    {
        // No scrolling happens when the whole list already fits in the viewport.
        if(m_rectTransform.rect.height < m_scrollRectTransform.rect.height)
            return;
        
        // Puts the centre of the contact in the centre of the viewport. For example, y -300,
        // height 80 and viewport 400 give 300 + 40 - 200 = 140. The value is then clamped between
        // 0 and listHeight - viewport, which is 600 for a list 1000 high.
        float pos = -c.rectTransform.anchoredPosition.y + c.rectTransform.rect.height * 0.5f 
                    - (m_scrollRectTransform.rect.height) * 0.5f;
        pos = Mathf.Clamp(pos, 0.0f, m_rectTransform.rect.height - m_scrollRectTransform.rect.height);
        
        Hashtable ht = new Hashtable();
        ht.Add("target", Vector2.up * pos);
        ht.Add("speed", 2.0f);
        ht.Add("curve", AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        
        ReceiverRectMoveTo.create(gameObject, ht);
    }

    public void focusContact(string name)
    {
        for(int i = 0; i < m_contacts.Length; i++)
        {
            // Hidden entries are ignored, and only the first match is used.
            if(m_contacts[i].name == name && m_contacts[i].gameObject.activeSelf)
            {
                focusContact(m_contacts[i]);
                break;
            }
        }
    }
}
