using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Singleton about timeline with "dating more".
/// </summary>
public class Timeline : MonoBehaviour
{
    #region Static attributes

    private static Timeline m_instance;

    #endregion

    #region Exposed attributes

    [SerializeField]
    private Color m_animationColor = Color.white;

    [SerializeField]
    private DateTimeCustom m_start;

    [SerializeField]
    private DateTimeCustom m_end;

    [SerializeField]
    private DateTimeCustom m_add;

    [SerializeField]
    private AudioClip m_clip;

    #endregion

    #region Private attributes

    /// <summary>
    /// The audio source component.
    /// </summary>
    private AudioSource m_source;

    /// <summary>
    /// The date.
    /// </summary>
    private DateTimeCustom m_current;

    /// <summary>
    /// The Date time.
    /// </summary>
    private DateTime m_datetime;

    /// <summary>
    /// The time span.
    /// </summary>
    private TimeSpan m_timeSpan;

    /// <summary>
    /// The datetime of the deadline.
    /// </summary>
    private DateTime m_deadline;

    /// <summary>
    /// The text's own color, which the blink returns to.
    /// </summary>
    private Color m_textColor;

    /// <summary>
    /// The text component.
    /// </summary>
    private UnityEngine.UI.Text m_text;

    /// <summary>
    /// The ticks difference between the datetime at the beginning and the last deadline.
    /// </summary>
    private long m_diff;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static Timeline instance
    {
        get
        {
            if(m_instance == null)
            {
                // Looked up or created on first access, so callers never get null even when no
                // Timeline sits in the scene.
                m_instance = FindObjectOfType<Timeline>();
                if(m_instance == null)
                {
                    m_instance = new GameObject("[TIMELINE]").AddComponent<Timeline>();
                }
            }
            return m_instance;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Singleton initialization.
    /// </summary>
    private void Awake()
    {
        if(m_instance == null)
        {
            m_instance = this;
        }
        else if(m_instance != this)
        {
            // A second Timeline removes itself at once so only one instance drives the date; the
            // return skips setup on the copy.
            DestroyImmediate(gameObject);
            return;
        }

        // Creation
        m_datetime = new DateTime(
            m_start.year,
            m_start.month,
            m_start.day,
            m_start.hour,
            m_start.minute,
            m_start.second);
        // This TimeSpan constructor takes days, hours, minutes and seconds, so the month and year
        // of m_add are ignored.
        m_timeSpan = new TimeSpan(
            m_add.day,
            m_add.hour,
            m_add.minute,
            m_add.second);
        m_deadline = new DateTime(
            m_end.year,
            m_end.month,
            m_end.day,
            m_end.hour,
            m_end.minute,
            m_end.second);
        m_text = GetComponentInChildren<UnityEngine.UI.Text>();
        m_text.text = getDate();
        m_textColor = m_text.color;

        // Setup
        m_diff = m_deadline.Ticks - m_datetime.Ticks;
    }

    /// <summary>
    /// Initialization
    /// </summary>
    private void Start()
    {
        // Start runs after every Awake, so the "fx_source" object must already exist in the scene
        // when this runs.
        m_source = GameObject.Find("fx_source").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Add the time span to the date and update the UI.
    /// </summary>
    public void add()
    {
        m_datetime = m_datetime.Add(m_timeSpan);
        m_text.text = getDate();
        StartCoroutine("changeAnimation");

        if(m_clip != null)
        {
            m_source.PlayOneShot(m_clip);
        }
    }

    /// <summary>
    /// Gets the date as string.
    /// </summary>
    /// <returns>The date in french format.</returns>
    public string getDate()
    {
        return m_datetime.toFrenchString();
    }

    /// <summary>
    /// Gets the progress percentage.
    /// </summary>
    /// <returns>The percentage of teh progress.</returns>
    public float getPercent()
    {
        // Elapsed ticks over total ticks. Example: with a total of 10 days and 3 days left,
        // (10-3)/10*100 = 70. Clamped so moving past the deadline gives 100, not more.
        return Mathf.Clamp((float)(m_diff - (m_deadline.Ticks - m_datetime.Ticks))/m_diff*100f, 0f, 100f);
    }

    /// <summary>
    /// Ease in the date by blinking.
    /// </summary>
    /// <returns>Iterator.</returns>
    private IEnumerator changeAnimation()
    {
        // Blink the text in a color.
        int blinkSteps = 6;
        // Six steps alternate the flash color and the original color, ending on the original after
        // about 1.8 seconds.
        for(int i = 0; i < blinkSteps; ++i)
        {
            m_text.color = i % 2 == 0 ? m_animationColor : m_textColor;
            yield return new WaitForSeconds(0.3f);
        }
    }

    #endregion
}

/// <summary>
/// Date time custom wrapper for timeline.
/// </summary>
[System.Serializable]
public class DateTimeCustom
{
    #region Attributes

    public int second = 0;
    public int day = 5;
    public int month = 5;
    public int year = 1992;
    public int hour = 16;
    public int minute = 20;

    #endregion

    #region Constructor

    public DateTimeCustom()
    {
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">The object to be copied.</param>
    public DateTimeCustom(DateTimeCustom other)
    {
        day = other.day;
        month = other.month;
        year = other.year;
        hour = other.hour;
        minute = other.minute;
        second = other.second;
    }

    #endregion
}

/// <summary>
/// Datetime class extension.
/// </summary>
public static class DateTimeExtension
{
    /// <summary>
    /// Converts the datetime as french string.
    /// </summary>
    /// <returns>String.</returns>
    public static string toFrenchString(
        this DateTime datetime)
    {
        // Day, month and year order, with two-digit fields except the year, e.g. 05/05/1992
        // 16:20:00.
        return rightNumber(datetime.Day) + '/'
        + rightNumber(datetime.Month) + '/'
        + datetime.Year + ' '
        + rightNumber(datetime.Hour) + ':'
        + rightNumber(datetime.Minute) + ':'
        + rightNumber(datetime.Second);
    }

    public static string rightNumber(
        int number)
    {
        // Pads a single digit with a leading zero, e.g. 7 gives "07" while 12 stays "12".
        return number < 10 ? "0" + number.ToString() : number.ToString();
    }
}
