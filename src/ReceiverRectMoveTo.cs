using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an anchoredPosition from where it is when played to target.
/// </summary>
public class ReceiverRectMoveTo : Receiver
{
    public Vector2 target;
    private Vector2 m_start;

    /// <summary>
    /// Options: target (Vector2), and optionally speed, curve and delay.
    /// </summary>
    public static ReceiverRectMoveTo create(GameObject go, Hashtable options)
    {
        ReceiverRectMoveTo move = go.GetComponent<ReceiverRectMoveTo>();
        if (move == null)
        {
            move = go.AddComponent<ReceiverRectMoveTo>();
        }
        move.setEmpty();
        move.setOptions(options);
        move.target = (Vector2)options["target"];
        move.play();
        return move;
    }

    /// <summary>
    /// Stops any move and forgets its progress, so the next play starts afresh.
    /// </summary>
    public void setEmpty()
    {
        stop();
        m_progress = 0f;
    }

    public void play()
    {
        m_start = ((RectTransform)transform).anchoredPosition;
        m_progress = 0f;
        launch(1);
    }

    protected override void apply(float value)
    {
        ((RectTransform)transform).anchoredPosition = Vector2.LerpUnclamped(m_start, target, value);
    }
}
