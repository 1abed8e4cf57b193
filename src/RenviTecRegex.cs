/*
 * Turns player text into tags on the player. Awake loads rules from the regex XML resource, each
 * with a pattern, a list of tags and a prefix flag, and addPattern can append more later. check
 * tests the text against every rule, ignoring case. For each match it adds all that rule's tags,
 * trimmed, through RenviTecGameManager's player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

public class RenviTecRegex : MonoBehaviour
{
    static RenviTecRegex m_instance;

    List<Pattern> m_patterns;

    public static RenviTecRegex instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<RenviTecRegex>();
                if (m_instance == null)
                {
                    m_instance = new GameObject("REGEX").AddComponent<RenviTecRegex>();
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
        else if (m_instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        m_patterns = new List<Pattern>();
        loadPatterns();
    }

    void loadPatterns()
    {
        TextAsset regexDoc = (TextAsset)Resources.Load("Data/RenviTec/regex");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(regexDoc.text);

        XmlNode docNode = doc.SelectSingleNode("/container");

        foreach (XmlNode node in docNode)
        {
            // The tag count comes from the children of the tags element, and each child's inner
            // text becomes one tag.
            string[] tags = new string[node["tags"].ChildNodes.Count];
            int i = 0;
            foreach (XmlNode tag in node["tags"])
            {
                tags[i] = tag.InnerText;
                i++;
            }
            // bool.Parse accepts only true or false, ignoring case, and throws on anything else.
            m_patterns.Add(new Pattern(node["pattern"].InnerText, tags, bool.Parse(node["prefix"].InnerText)));
        }
    }

    public void addPattern(string pattern, string[] tags, bool prefix)
    {
        m_patterns.Add(new Pattern(pattern, tags, prefix));
    }
    

    public void check(string text, Contact contact)
    {
        foreach(Pattern pattern in m_patterns)
        {

            // Every rule is tested, so one line can match several rules and add tags from each.
            if(Regex.IsMatch(text, pattern.pattern, RegexOptions.IgnoreCase))
            {
                // With the flag set, a tag " work " for a contact whose initial() gives M becomes
                // M_work; without it, the trimmed tag is added bare.
                string prefix = pattern.prefix ? contact.initial() + "_" : string.Empty;

                for(int i = 0; i < pattern.tags.Length; i++)
                {
                    RenviTecGameManager.instance.player.addTag(prefix + pattern.tags[i].Trim());
                }
            }
        }
    }

    public class Pattern
    {
        string m_pattern;
        string[] m_tags;
        bool m_prefix;

        public Pattern(string pattern, string[] tags, bool prefix)
        {
            m_pattern = pattern;
            m_tags = tags;
            m_prefix = prefix;
        }

        public string pattern { get { return m_pattern; } }
        public string[] tags { get { return m_tags; } }
        public bool prefix { get { return m_prefix; } }

        public override string ToString()
        {
            return m_pattern + " - " + m_tags[0] + " - " + m_prefix;
        }
    }
}
