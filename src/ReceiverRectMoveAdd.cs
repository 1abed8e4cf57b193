/*
 * Moves a RectTransform by a fixed offset: create reuses or adds the component, applies the
 * options, records the current anchoredPosition and restarts progress at 0, and apply adds the
 * offset scaled by the curve's value.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an anchoredPosition by an offset (the target option) from where it is.
/// </summary>
public class ReceiverRectMoveAdd : Receiver
{
    private Vector2 m_start;
    private Vector2 m_offset;

    public static ReceiverRectMoveAdd create(GameObject go, Hashtable options)
    {
        ReceiverRectMoveAdd move = go.GetComponent<ReceiverRectMoveAdd>();
        if (move == null)
        {
            move = go.AddComponent<ReceiverRectMoveAdd>();
        }
        move.setOptions(options);
        // Read at each create, so a second create during a move starts from wherever the object is
        // then.
        move.m_start = ((RectTransform)go.transform).anchoredPosition;
        move.m_offset = (Vector2)options["target"];
        move.m_progress = 0f;
        move.launch(1);
        return move;
    }

    protected override void apply(float value)
    {
        ((RectTransform)transform).anchoredPosition = m_start + m_offset * value;
    }
}
