using System.Xml;
using UnityEngine;

/// <summary>
/// Texts hold one translation per language, in this order.
/// </summary>
public enum Language
{
    French,
    English
}

/// <summary>
/// Scene-persistent singleton holding the chosen language; translated texts are read from
/// Data/Translations/&lt;table&gt;, one entry per index with one child per Language value.
/// </summary>
public class LanguageManager : MonoBehaviour
{
    private static LanguageManager _instance;

    public Language lang = Language.French;

    public static LanguageManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LanguageManager>();

                if (_instance == null)
                {
                    _instance = new GameObject("[LANGUAGE_MANAGER]").AddComponent<LanguageManager>();
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public string loadTraduction(string table, int index)
    {
        TextAsset asset = (TextAsset)Resources.Load("Data/Translations/" + table);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);
        return doc.DocumentElement.ChildNodes[index].ChildNodes[(int)lang].InnerText.Trim();
    }
}
