using UnityEngine;

/// <summary>
/// In-game question popup (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class InGamePopup : MonoBehaviour
{
    public enum Mode
    {
        YesNo
    }

    private static InGamePopup _instance;

    public static InGamePopup instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InGamePopup>();

                if (_instance == null)
                    _instance = new GameObject("[IN_GAME_POPUP]").AddComponent<InGamePopup>();
            }
            return _instance;
        }
    }

    public bool isActive;

    public void display(string text, Mode mode, System.Action no, System.Action yes)
    {
    }
}
