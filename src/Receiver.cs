using UnityEngine;

/// <summary>
/// Base of the tweens: progress runs from 0 to 1 (play) or back to 0 (rewind) at speed per
/// second, after delay seconds, and the curve shapes what apply receives.
/// </summary>
public abstract class Receiver : MonoBehaviour
{
    public float speed = 1f;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public float delay;

    protected float m_progress;
    private int m_direction;
    private float m_wait;

    public bool isPlaying
    {
        get { return m_direction != 0; }
    }

    public float getProgress()
    {
        return m_progress;
    }

    protected void launch(int direction)
    {
        m_direction = direction;
        m_wait = delay;
    }

    protected void stop()
    {
        m_direction = 0;
    }

    /// <summary>
    /// Reads speed, curve and delay from the options given to a static create.
    /// </summary>
    protected void setOptions(System.Collections.Hashtable options)
    {
        if (options.ContainsKey("speed")) speed = (float)options["speed"];
        if (options.ContainsKey("curve")) curve = (AnimationCurve)options["curve"];
        delay = options.ContainsKey("delay") ? (float)options["delay"] : 0f;
    }

    private void Update()
    {
        if (m_direction == 0)
        {
            return;
        }
        if (m_wait > 0f)
        {
            m_wait -= Time.deltaTime;
            return;
        }
        m_progress = Mathf.Clamp01(m_progress + m_direction * speed * Time.deltaTime);
        apply(curve.Evaluate(m_progress));
        if (m_progress == 0f || m_progress == 1f)
        {
            int direction = m_direction;
            m_direction = 0;
            onEnd(direction);
        }
    }

    protected abstract void apply(float value);

    protected virtual void onEnd(int direction)
    {
    }
}
