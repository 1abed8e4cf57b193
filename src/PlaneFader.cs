using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade: its Image, laid over the whole screen, takes a colour that fades in then out.
/// </summary>
[RequireComponent(typeof(Image))]
public class PlaneFader : MonoBehaviour
{
    private static PlaneFader _instance;

    private Image _image;
    /// <summary>
    /// Fades running at once; the image is hidden when the last one ends.
    /// </summary>
    private int _fades;

    public static PlaneFader instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlaneFader>();

                if (_instance == null)
                    _instance = new GameObject("[PLANE_FADER]").AddComponent<PlaneFader>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _image = GetComponent<Image>();
        _image.enabled = false;
    }

    /// <summary>
    /// The colour's alpha rises to full then falls back to nothing at speed per second, so speed 2
    /// covers the screen in half a second and uncovers it in another half. The callback runs when
    /// the screen is covered if callbackAtMiddle is set, else when the fade is over.
    /// </summary>
    public void fadeInOut(float speed, Color color, System.Action callback, bool callbackAtMiddle)
    {
        StartCoroutine(fade(speed, color, callback, callbackAtMiddle));
    }

    private IEnumerator fade(float speed, Color color, System.Action callback, bool callbackAtMiddle)
    {
        _fades++;
        _image.enabled = true;
        for (float alpha = 0f; alpha < 1f; alpha += speed * Time.deltaTime)
        {
            setAlpha(color, alpha);
            yield return null;
        }
        setAlpha(color, 1f);
        if (callbackAtMiddle && callback != null)
        {
            callback();
        }
        for (float alpha = 1f; alpha > 0f; alpha -= speed * Time.deltaTime)
        {
            setAlpha(color, alpha);
            yield return null;
        }
        _fades--;
        _image.enabled = _fades > 0;
        if (!callbackAtMiddle && callback != null)
        {
            callback();
        }
    }

    private void setAlpha(Color color, float alpha)
    {
        color.a *= alpha;
        _image.color = color;
    }
}
