using UnityEngine;

/// <summary>
/// Portraits by name: the sprites of a Resources folder, loaded once when first asked for.
/// </summary>
public class PortraitsContainer : MonoBehaviour
{
    private static PortraitsContainer _instance;

    public string folder = "Characters/ILLUS_Atlas";

    private Sprite[] _sprites;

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

    /// <summary>
    /// Null when no portrait has this name.
    /// </summary>
    public Sprite getSprite(string name)
    {
        if (_sprites == null)
        {
            _sprites = Resources.LoadAll<Sprite>(folder);
        }
        for (int i = 0; i < _sprites.Length; i++)
        {
            if (_sprites[i].name == name)
            {
                return _sprites[i];
            }
        }
        return null;
    }
}
