using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game question popup: its panel shows a text with yes and no buttons; an answer hides the
/// panel and runs that answer's callback.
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

    /// <summary>
    /// The panel is a child, so this component stays findable while it is hidden.
    /// </summary>
    public GameObject panel;
    public Text text;
    public Button yesButton;
    public Button noButton;

    private System.Action _no;
    private System.Action _yes;

    public bool isActive
    {
        get { return panel != null && panel.activeSelf; }
    }

    void Awake()
    {
        // A popup made on demand has no panel: it is never shown.
        if (panel == null)
        {
            return;
        }
        yesButton.onClick.AddListener(onYes);
        noButton.onClick.AddListener(onNo);
        panel.SetActive(false);
    }

    /// <summary>
    /// The buttons' labels are the ui translations 0 (yes) and 1 (no).
    /// </summary>
    public void display(string text, Mode mode, System.Action no, System.Action yes)
    {
        this.text.text = text;
        yesButton.GetComponentInChildren<Text>(true).text = LanguageManager.instance.loadTraduction("ui", 0);
        noButton.GetComponentInChildren<Text>(true).text = LanguageManager.instance.loadTraduction("ui", 1);
        _no = no;
        _yes = yes;
        panel.SetActive(true);
    }

    private void onYes()
    {
        answer(_yes);
    }

    private void onNo()
    {
        answer(_no);
    }

    private void answer(System.Action callback)
    {
        panel.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }
}
