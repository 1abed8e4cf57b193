/*
 * Builds the notebook from the themes XML resource. Each theme node yields a Theme tab in the
 * scroll content and a hidden WordsList under the lists container, sized to the notebook rect.
 * After loading, the first theme is activated and selected. addWord activates each theme whose
 * word set holds the word and adds it to that theme's list, then to the first theme's list.
 * reorganize stacks active tabs top-down and sizes the content to their total height.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class Notebook : MonoBehaviour
{
    /// <summary>
    /// Singleton reference: the getter first looks for a Notebook in the scene, then creates an
    /// empty one, and Awake destroys any later duplicate so the first survives.
    /// </summary>
    static Notebook m_instance;

    [SerializeField]
    GameObject m_template;
    [SerializeField]
    GameObject m_theme;

    RectTransform m_rectTransform;
    RectTransform m_listsParent;
    RectTransform m_content;
    Theme[] m_themes;

    public static Notebook instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<Notebook>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[NOTEBOOK]").AddComponent<Notebook>();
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
        // Awake caches these transforms so loadThemes, run from Start, can parent lists and tabs
        // under them.
        m_listsParent = m_rectTransform.FindChild("lists").GetComponent<RectTransform>();
        m_content = m_rectTransform.FindChild("scroll_rect/content").GetComponent<RectTransform>();
    }

    void Start()
    {
        loadThemes();
    }

    void loadThemes()
    {
        RectTransform selected = m_rectTransform.FindChild("scroll_rect/content/select").GetComponent<RectTransform>();

        TextAsset themeDoc = (TextAsset)Resources.Load("Data/RenviTec/themes");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(themeDoc.text);

        XmlNode docNode = doc.SelectSingleNode("/themes");
        // The array is sized from the XML child count and filled in document order; index 0 must
        // exist because it is selected after loading.
        m_themes = new Theme[docNode.ChildNodes.Count];

        int i = 0;
        foreach (XmlNode node in docNode)
        {
            GameObject listObject = Instantiate(m_template);
            WordsList wordsList = listObject.GetComponentInChildren<WordsList>();

            wordsList.parent.SetParent(m_listsParent);
            wordsList.parent.anchoredPosition3D = Vector3.zero;
            wordsList.parent.localScale = Vector3.one;
            wordsList.parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_rectTransform.rect.width);
            wordsList.parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_rectTransform.rect.height);
            // Each list starts hidden; a theme's list is shown only through Theme.setSelected.
            wordsList.hide(false, null);

            GameObject themeObject = Instantiate(m_theme);
            Theme theme = themeObject.GetComponent<Theme>();
            theme.setup(node, wordsList, selected);

            theme.rectTransform.SetParent(m_content);
            theme.rectTransform.anchoredPosition3D = Vector3.zero;
            theme.rectTransform.localScale = Vector3.one;
            m_themes[i] = theme;
            i++;
        }

        reorganize();
        unhideTheme(m_themes[0]);
        m_themes[0].setSelected();
    }

    public void addWord(string word)
    {
        for(int i = 0; i < m_themes.Length; i++)
        {
            if (m_themes[i].contains(word))
            {
                if (!m_themes[i].active)
                {
                    unhideTheme(m_themes[i]);
                }

                m_themes[i].list.addWord(word);
            }
        }
        // If the first theme also lists the word, its list skips it the second time.
        m_themes[0].list.addWord(word);
    }

    void unhideTheme(Theme theme)
    {
        theme.active = true;
        reorganize();
    }

    public void reorganize()
    {
        int totalHeight = 0;
        for (int i = 0; i <m_themes.Length; i++)
        {
            if (m_themes[i].active)
            {
                Hashtable options = new Hashtable();
                // The target is the gap between the wanted slot and the current position: a tab at
                // y -40 with 100 units of active tabs above it gets (0, -60).
                options.Add("target", new Vector2(0, - totalHeight) - m_themes[i].rectTransform.anchoredPosition);
                options.Add("speed", 5f);
                options.Add("curve", AnimationCurve.EaseInOut(0, 0, 1, 1));
                ReceiverRectMoveAdd.create(m_themes[i].gameObject, options);

                if (!m_themes[i].visible)
                {
                    m_themes[i].show();
                }

                // Heights are truncated to whole units before summing, and inactive themes take no
                // space.
                totalHeight += (int)m_themes[i].rectTransform.rect.height;
            }
        }

        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
    }
}
