using UnityEngine;

/// <summary>
/// Full-screen fade (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class PlaneFader : MonoBehaviour
{
    private static PlaneFader _instance;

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

    public void fadeInOut(float speed, Color color, System.Action callback, bool callbackAtMiddle)
    {
    }
}
