using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows on its Image the sprite of a given name from a Resources folder. The choice scene wires
/// EventsManager's background and character events to one each.
/// </summary>
[RequireComponent(typeof(Image))]
public class SpriteSwapper : MonoBehaviour
{
    public string folder;

    /// <summary>
    /// An unknown name hides the image.
    /// </summary>
    public void swap(string spriteName)
    {
        Image image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(folder + "/" + spriteName);
        image.enabled = image.sprite != null;
    }
}
