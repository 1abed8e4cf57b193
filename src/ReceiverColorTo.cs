using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Changes the colour of the Graphic on its object to target.
/// </summary>
public class ReceiverColorTo : Receiver
{
    public Color target = Color.white;
    private Graphic m_graphic;
    private Color m_start;

    private void Awake()
    {
        m_graphic = GetComponent<Graphic>();
    }

    public void play()
    {
        m_start = m_graphic.color;
        m_progress = 0f;
        launch(1);
    }

    protected override void apply(float value)
    {
        m_graphic.color = Color.Lerp(m_start, target, value);
    }
}
