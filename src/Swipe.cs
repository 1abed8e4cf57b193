/*
 * Reports whether the pointer's latest release ended a quick swipe in the asked direction; it must
 * be called every frame, because the press frame is the only one that records the start.
 */
using UnityEngine;

/// <summary>
/// Quick swipes read from the pointer: pressed and released within maxDuration seconds, at
/// least minDistance units apart, mostly along the asked direction.
/// </summary>
public static class Swipe
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    private const float maxDuration = 0.5f;
    private const float minDistance = 50f;

    private static Vector2 _start;
    private static float _startTime;

    public static bool QuickSwipe(Direction direction)
    {
        if (Input.GetMouseButtonDown(0))
        {
            _start = Input.mousePosition;
            _startTime = Time.time;
        }
        // With the press at time 1.0, a release at 1.4 is checked further and one at 1.6 returns
        // false.
        if (!Input.GetMouseButtonUp(0) || Time.time - _startTime > maxDuration)
        {
            return false;
        }
        Vector2 delta = (Vector2)Input.mousePosition - _start;
        if (delta.magnitude < minDistance)
        {
            return false;
        }
        switch (direction)
        {
            case Direction.Up:
                // Each direction needs its axis to beat the other strictly, so an exact diagonal
                // such as (60, 60) counts for none.
                return delta.y > Mathf.Abs(delta.x);
            case Direction.Down:
                return -delta.y > Mathf.Abs(delta.x);
            case Direction.Left:
                return -delta.x > Mathf.Abs(delta.y);
            default:
                return delta.x > Mathf.Abs(delta.y);
        }
    }
}
