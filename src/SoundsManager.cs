using UnityEngine;

/// <summary>
/// Plays the game's sounds (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class SoundsManager : MonoBehaviour
{
    private static SoundsManager _instance;

    public static SoundsManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundsManager>();

                if (_instance == null)
                    _instance = new GameObject("[SOUNDS_MANAGER]").AddComponent<SoundsManager>();
            }
            return _instance;
        }
    }

    public void playClip(string name, float volume, bool loop, bool oneShot)
    {
    }
}
