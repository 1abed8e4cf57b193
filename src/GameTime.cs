/*
 * Lazily created single clock through which the Delayer reads frame time; DeltaTime passes Unity's
 * Time.deltaTime through unchanged.
 */
using UnityEngine;

/// <summary>
/// Game clock read by the Delayer.
/// </summary>
public class GameTime
{
    private static GameTime _instance;

    public static GameTime instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameTime();
            }
            return _instance;
        }
    }

    public float DeltaTime
    {
        get { return Time.deltaTime; }
    }
}
