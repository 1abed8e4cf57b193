using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-persistent singleton switching scenes.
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

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Loads the scene of that name (at the end of the frame).
    /// </summary>
    public void switchScene(string name)
    {
        SceneManager.LoadScene(name);
    }
}
