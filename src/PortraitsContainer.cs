using UnityEngine;

/// <summary>
/// Portraits by name (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class PortraitsContainer : MonoBehaviour
{
    private static PortraitsContainer _instance;

    public static PortraitsContainer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PortraitsContainer>();

                if (_instance == null)
                    _instance = new GameObject("[PORTRAITS]").AddComponent<PortraitsContainer>();
            }
            return _instance;
        }
    }

    public Sprite getSprite(string name)
    {
        return null;
    }
}
