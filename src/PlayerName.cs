/*
 * Persistent singleton holding the player's first and last name, with defaults set in the field
 * initializers and writable through the properties.
 */
using UnityEngine;

public class PlayerName : MonoBehaviour
{
    static PlayerName m_instance;

    string m_firstName = "Thomas";
    string m_lastName = "Sandmeier";

    public static PlayerName instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<PlayerName>();
                if (m_instance == null)
                {
                    new GameObject("[PLAYER_NAME]").AddComponent<PlayerName>();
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
        // The object is kept across scene loads so a name set in one scene is still there in the
        // next; duplicates are destroyed above, so the first instance's values win.
        DontDestroyOnLoad(this.gameObject);
    }

    public string firstName { get { return m_firstName; } set{ m_firstName = value; } }
    public string lastName { get { return m_lastName; } set { m_lastName = value; } }
}
