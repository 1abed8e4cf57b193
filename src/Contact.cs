/*
 * Drives one entry in the contact list and its link to a conversation panel. Awake finds the child
 * name, desc, icon and unread widgets. setData then fills the fields from an XML node, pairs the
 * entry with a MessagesArea and writes the values into those widgets. onClick moves the shared
 * static selection to this entry: the previous entry is deselected, and the selected setter turns
 * the button and the paired area on or off. The unread count is kept only as the text of the
 * badge, which addUnread and removeUnread edit.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class Contact : MonoBehaviour
{
    /// <summary>
    /// Shared by every Contact. Only onClick assigns it, so it names the entry that was selected
    /// most recently.
    /// </summary>
    private static Contact m_current;
    
    private string m_name;
    private string m_desc;
    private string m_file;
    private Sprite m_icon;
    private bool m_hide;
    /// <summary>
    /// Filled by setData from the children of the answers element. returnGenericAnswer draws from
    /// it.
    /// </summary>
    private string[] m_answers;

    private RectTransform m_rectTransform;
    private Text m_nameT;
    private Text m_descT;
    private Image m_iconI;
    private GameObject m_unread;
    private Text m_unreadT;
    private Button m_button;
    private MessagesArea m_messagesArea;
    private ContactLines m_lines;

    private bool m_selected;
    /// <summary>
    /// Cleared by OnDisable and by ContactsManager.search when the entry doesn't match the search.
    /// ContactsManager.reorganize moves entries where it is false off to the side instead of
    /// stacking them.
    /// </summary>
    private bool m_active;
    /// <summary>
    /// Captured from the name text in Awake so that setTextColor can undo setTextWhite.
    /// </summary>
    private Color m_color;

    public static Contact current
    {
        get { return m_current; }
    }
    
	private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_lines = GetComponent<ContactLines>();
        
        Transform child = m_rectTransform.FindChild("name");
        if(child != null) m_nameT = child.GetComponent<Text>();
        
        child = m_rectTransform.FindChild("desc");
        if(child != null) m_descT = child.GetComponent<Text>();
        
        child = m_rectTransform.FindChild("icon");
        if(child != null) m_iconI = child.GetComponent<Image>();
        
        child = m_rectTransform.FindChild("unread");
        if(child != null) m_unread = child.gameObject;
        // The prefab needs an "unread" child with a Text under it. The badge starts hidden at "0",
        // and addUnread parses and increments that text.
        m_unreadT = m_unread.GetComponentInChildren<Text>();
        m_unreadT.text = "0";
        m_unread.SetActive(false);

        m_color = m_nameT.color;
        
        m_button = GetComponent<Button>();
        if(m_button != null) m_button.onClick.AddListener(onClick);
        // OnEnable also sets this flag each time the object is enabled.
        if(!hide) m_active = true;
    }

    private void Start()
    {
        // Hidden entries skip this step. ContactsManager.unhideContact loads their punchlines when
        // it reveals them.
        if(!hide)
            lines.loadPunchlines(file);
    }
    
    private void OnEnable()
    {
        m_active = true;
    }

    private void OnDisable()
    {
        m_active = false;
    }

    public string contactName
    {
        get { return m_name; }
    }

    public string desc
    {
        get { return m_desc; }
    }

    public string file
    {
        get { return m_file; }
    }

    public Sprite icon
    {
        get { return m_icon; }
    }

    public bool hide
    {
        get { return m_hide; }
    }

    public RectTransform rectTransform
    {
        get { return m_rectTransform; }
    }

    public MessagesArea messagesArea
    {
        get { return m_messagesArea; }
    }

    public ContactLines lines
    {
        get { return m_lines; }
    }

    /// <summary>
    /// The button and the area are only updated when a Button exists. Deselecting also sends the
    /// paired area off-screen through its active setter.
    /// </summary>
    public bool selected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            if(m_button != null)
            {
                m_button.interactable = !m_selected;
                if(m_messagesArea != null)
                    m_messagesArea.active = m_selected;
            }
        }
    }

    public bool active
    {
        get { return m_active; }
        set { m_active = value; }
    }

    /// <summary>
    /// The previous entry is deselected first, so if this entry is already current, it ends up
    /// selected again.
    /// </summary>
    public void onClick()
    {
        if(m_current != null)
            m_current.selected = false;
        selected = true;
        m_current = this;
    }

    /// <summary>
    /// The node needs name, desc, file, hide, icon and answers children. hide goes through
    /// bool.Parse, so it must read "true" or "false" in any letter case.
    /// </summary>
    public void setData(XmlNode node, MessagesArea area)
    {
        m_messagesArea = area;
        m_name = node["name"].InnerText;
        m_desc = node["desc"].InnerText;
        m_file = node["file"].InnerText;
        m_hide = bool.Parse(node["hide"].InnerText);
        
        string icon = node["icon"].InnerText;
        // Every sprite in the atlas is checked. If several share the icon name, the last one wins,
        // and if none matches, m_icon stays null.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Characters/ILLUS_Atlas");
        for(int i = 0; i < sprites.Length; i++)
        {
            if(icon == sprites[i].name)
            {
                m_icon = sprites[i];
            }
        }

        // The array is sized from the child count. The foreach visits the same children in order,
        // so every slot gets filled.
        m_answers = new string[node["answers"].ChildNodes.Count];
        int index = 0;
        foreach(XmlNode answer in node["answers"])
        {
            m_answers[index] = answer.InnerText;
            index++;
        }

        write();
    }

    /// <summary>
    /// Takes the first two characters of each space-separated word and lowercases the result: "Ana
    /// Lopez" gives "An" + "Lo" = "anlo". Every word needs at least two characters, and a double
    /// space creates an empty word.
    /// </summary>
    public string initial()
    {
        string[] words = m_name.Split(' ');
        string initials = string.Empty;

        for(int i = 0; i < words.Length; i++)
        {
            initials += words[i][0].ToString() + words[i][1].ToString();
        }

        return initials.ToLower();
    }

    public string returnGenericAnswer()
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Length - 1. At least one answer must exist.
        return m_answers[Random.Range(0, m_answers.Length)];
    }

    private void write()
    {
        if(m_nameT != null) m_nameT.text = m_name;
        if(m_descT != null) m_descT.text = m_desc;
        if(m_iconI != null) m_iconI.sprite = m_icon;
    }
    
    public void addUnread()
    {
        if(!m_unread.activeSelf)
            m_unread.SetActive(true);
        // For example, "2" becomes "3". The badge is shown before the first increment.
        m_unreadT.text = (int.Parse(m_unreadT.text) + 1).ToString();
    }

    public void removeUnread()
    {
        m_unreadT.text = "0";
        m_unread.SetActive(false);
    }

    public void setTextWhite()
    {
        // Both texts are overwritten. setTextColor later restores both from the color saved off
        // the name text.
        Color white = new Color(0.97647058f, 0.91764705f, 0.84313725f);
        m_nameT.color = white;
        m_descT.color = white;
    }

    public void setTextColor()
    {
        m_nameT.color = m_color;
        m_descT.color = m_color;
    }
}
