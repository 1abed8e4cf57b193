using UnityEngine;

/// <summary>
/// Fades the CanvasGroup of its object in (play) or out (rewind); a rewind can send a method to
/// an object once it is done.
/// </summary>
public class ReceiverCanvasAlpha : Receiver
{
    private CanvasGroup m_group;
    private GameObject m_target;
    private string m_method;
    private object m_parameter;

    private void Awake()
    {
        m_group = GetComponent<CanvasGroup>();
        if (m_group == null)
        {
            m_group = gameObject.AddComponent<CanvasGroup>();
        }
        m_progress = m_group.alpha;
    }

    public void play()
    {
        m_target = null;
        launch(1);
    }

    public void rewind()
    {
        m_target = null;
        launch(-1);
    }

    public void rewind(GameObject target, string method, object parameter)
    {
        m_target = target;
        m_method = method;
        m_parameter = parameter;
        launch(-1);
    }

    protected override void apply(float value)
    {
        m_group.alpha = value;
    }

    protected override void onEnd(int direction)
    {
        if (direction < 0 && m_target != null)
        {
            GameObject target = m_target;
            m_target = null;
            target.SendMessage(m_method, m_parameter);
        }
    }
}
