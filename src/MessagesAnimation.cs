/*
 * Receives calls from MessagesArea through SendMessage. savePos stores the message's resting
 * position as the mover's target while no move is running, and launchAnimation replays the move
 * back to it.
 */
using UnityEngine;

public class MessagesAnimation : MonoBehaviour
{
    private RectTransform m_rectTransform;
    private ReceiverRectMoveTo m_moveTo;
    
    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_moveTo = GetComponent<ReceiverRectMoveTo>();
    }

    public void launchAnimation()
    {
        m_moveTo.setEmpty();
        m_moveTo.play();
    }

    public void savePos()
    {
        if(!m_moveTo.isPlaying)
            m_moveTo.target = m_rectTransform.anchoredPosition;
    }
}
