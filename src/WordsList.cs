using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Words list.
/// </summary>
public class WordsList : MonoBehaviour
{
    #region Private attributes

    private RectTransform m_parent;

    private RectTransform m_rectTransform;

    private RectTransform m_content;

    private ReceiverCanvasAlpha m_canvasAlpha;

    private List<StrongWord> m_words;

    private Theme m_theme;

    private Action m_callback;

    #endregion

    #region Methods

    /// <summary>
    /// Initialization.
    /// </summary>
    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_parent = m_rectTransform.parent.GetComponent<RectTransform>();
        m_content = m_rectTransform.FindChild("content").GetComponent<RectTransform>();
        m_canvasAlpha = m_content.GetComponent<ReceiverCanvasAlpha>();
        m_words = new List<StrongWord>();
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    private void Start ()
    {
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
    }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <value>The parent.</value>
    public RectTransform parent
    {
        get
        {
            return m_parent;
        }
    }

    /// <summary>
    /// Sets the theme.
    /// </summary>
    /// <value>The theme.</value>
    public Theme theme
    {
        set
        {
            m_theme = value;
        }

        get
        {
            return m_theme;
        }
    }

    /// <summary>
    /// Determines whether this list contains the specified word.
    /// </summary>
    /// <returns><c>true</c> if this list contains the specified word; otherwise, <c>false</c>.</returns>
    /// <param name="word">Word.</param>
    public bool contains(string word)
    {
        for(int i = 0; i < m_words.Count; ++i)
        {
            if(m_words[i].text.text == word)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds a word to the list and displays it.
    /// </summary>
    /// <param name="word">Word.</param>
    public void addWord(
        string word)
    {
        if(contains(word))
        {
            return;
        }

        // Incremental unread number
        m_theme.addUnread();

        // Create
        GameObject wordGameObject = ObjectsPooler.instance.instantiate("word");
        StrongWord strongWord = wordGameObject.GetComponent<StrongWord>();
        strongWord.theme = m_theme;
        strongWord.name = word;
        strongWord.text.text = word;
        strongWord.rectTransform.SetParent(m_content);
        strongWord.rectTransform.anchoredPosition3D = Vector3.zero;
        strongWord.rectTransform.localScale = Vector3.one;

        // Show
        strongWord.rectTransform.anchoredPosition = Vector2.down * m_content.rect.height;
        // Each new word is placed at the current bottom and the content then grows by its height,
        // so words stack downward.
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_content.rect.height + strongWord.rectTransform.rect.height);

        // Animate
        Hashtable h = new Hashtable();
        h.Add("target", strongWord.rectTransform.anchoredPosition);
        h.Add("speed", 3f);
        h.Add("curve", RenviTecSettings.instance.contactPopCurve);
        // The word starts one list width to the right and slides back to the target stored above.
        strongWord.rectTransform.anchoredPosition += Vector2.right * m_rectTransform.rect.width;
        m_words.Add(strongWord);
        // The pattern matches the word only as a whole entry bounded by spaces or string ends; its
        // replacement drops the word's spaces.
        RenviTecRegex.instance.addPattern("(^| )"+Regex.Escape(word)+"($| )", new string[] { word.Replace(" ", string.Empty) }, true);
        ReceiverRectMoveTo.create(strongWord.gameObject, h);

        // If limit reached.
        if(m_content.rect.height > m_rectTransform.rect.height)
        {
            // Scroll down
            h["curve"] = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // Scrolls so the bottom of the content lines up with the bottom of the visible area.
            h["target"] = Vector2.up * (m_content.rect.height - m_rectTransform.rect.height);
            h["speed"] = 10f;
            ReceiverRectMoveTo.create(m_content.gameObject, h);
        }
    }

    /// <summary>
    /// Sort alphabetically the words list.
    /// </summary>
    public void reorganize()
    {
        // Simple selection sort
        for(int i = 0; i < m_words.Count; ++i)
        {
            // Each pass moves the smallest remaining word to position i, so the list ends up in
            // ascending order.
            for(int j = i; j < m_words.Count; ++j)
            {
                if(alphabeticOrder(m_words[j].text.text, m_words[i].text.text))
                {
                    StrongWord temp = m_words[i];
                    m_words[i] = m_words[j];
                    m_words[j] = temp;
                }
            }
        }

        // Animate
        Hashtable h = new Hashtable();
        h.Add("target", Vector2.zero);
        h.Add("speed", 3f);
        h.Add("curve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

        int start = 0;
        for(int i = 0; i < m_words.Count; ++i)
        {
            h["target"] = Vector2.down * start;
            ReceiverRectMoveTo.create(m_words[i].gameObject, h);
            // Positions add up word heights, truncated to whole units, so every word sits below
            // the one before.
            start += (int)m_words[i].rectTransform.rect.height;
        }
    }

    /// <summary>
    /// Determines if teh first string is either before of after the second in the alphabetical order.
    /// </summary>
    /// <returns><c>true</c> if the first string is before the second word otherwise <c>false</c>.</returns>
    /// <param name="a">The left string.</param>
    /// <param name="b">The right string.</param>
    private bool alphabeticOrder(
        string a,
        string b)
    {
        // Case is ignored. When one word is a prefix of the other the result is false, so their
        // order stays as it was.
        a = a.ToLower();
        b = b.ToLower();

        for(int i = 0; i < a.Length && i < b.Length; ++i)
        {
            if(a[i] != b[i])
            {
                return a[i] < b[i];
            }
        }

        return false;
    }

    /// <summary>
    /// Hide all the words.
    /// </summary>
    /// <param name="animate">If set to <c>true</c> animate.</param>
    /// <param name="callback">Callback.</param>
    public void hide(
        bool animate,
        Action callback)
    {
        if(animate)
        {
            // The shift to the right is appended so it runs after the caller's callback, once the
            // fade has ended.
            callback += delegate
            {
                m_parent.anchoredPosition += Vector2.right * m_parent.rect.width;
            };
            m_callback = callback;
            // The fade reports its end through "executeCallback" on this object, which then
            // invokes m_callback.
            m_canvasAlpha.rewind(gameObject, "executeCallback", null);
        }
        else
        {
            m_parent.anchoredPosition += Vector2.right * m_parent.rect.width;
        }
    }

    /// <summary>
    /// Executes the callback.
    /// </summary>
    private void executeCallback()
    {
        if(m_callback != null)
        {
           m_callback.Invoke();
        }
    }

    /// <summary>
    /// Shows the list.
    /// </summary>
    public void show()
    {
        m_parent.anchoredPosition = Vector2.zero;
        m_canvasAlpha.play();
    }

    #endregion
}
