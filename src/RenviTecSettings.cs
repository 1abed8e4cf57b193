/*
 * Singleton of inspector-tuned messaging values, exposed through read-only properties and starting
 * from the field initializers as defaults. notifOffset is the gap NotificationsManager leaves
 * after each notification, and contactPopCurve also drives that manager's slide-in animation.
 */
using UnityEngine;

public class RenviTecSettings : MonoBehaviour
{
    static RenviTecSettings m_instance;

    [Header("Messaging")]
    [SerializeField]
    int m_contactOffset = 15;
    [SerializeField]
    float m_delayBetweenPopAnimation = 0.02f;
    [SerializeField]
    AnimationCurve m_contactPopCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField]
    float m_secondPerCharacter = 0.02f;
    [SerializeField]
    int m_notifOffset = 15;

    public static RenviTecSettings instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<RenviTecSettings>();
                if (m_instance == null)
                {
                    m_instance = new GameObject("[RENVITEC]").AddComponent<RenviTecSettings>();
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
            // A duplicate is destroyed so the getter hands out one shared set of values.
            DestroyImmediate(this.gameObject);
            return;
        }
    }

    #region getters/setters 

    public int contactOffset { get { return m_contactOffset; } }

    public float delayBetweenPopAnimation { get { return m_delayBetweenPopAnimation; } }

    public AnimationCurve contactPopCurve { get { return m_contactPopCurve; } }

    public float secondPerCharacter { get { return m_secondPerCharacter; } }
    public int notifOffset { get { return m_notifOffset; } }

    #endregion
}
