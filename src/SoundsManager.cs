using UnityEngine;

/// <summary>
/// Plays the game's sounds, loaded by name from Resources/Sounds, through its AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundsManager : MonoBehaviour
{
    private static SoundsManager _instance;

    private AudioSource _source;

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

    void Awake()
    {
        _source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A one-shot sound plays over whatever is playing; any other replaces the source's clip, and
    /// loops if asked. An unknown name plays nothing.
    /// </summary>
    public void playClip(string name, float volume, bool loop, bool oneShot)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        if (clip == null)
        {
            Debug.LogWarning("No sound " + name);
            return;
        }
        if (oneShot)
        {
            _source.PlayOneShot(clip, volume);
            return;
        }
        _source.clip = clip;
        _source.loop = loop;
        _source.volume = volume;
        _source.Play();
    }
}
