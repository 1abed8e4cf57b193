using UnityEngine;

/// <summary>
/// Scene switching (declared for the build; its behaviour comes with the online scene).
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    private static ApplicationManager _instance;

    public static ApplicationManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ApplicationManager>();

                if (_instance == null)
                    _instance = new GameObject("[APPLICATION_MANAGER]").AddComponent<ApplicationManager>();
            }
            return _instance;
        }
    }

    public void switchScene(string name)
    {
    }
}
