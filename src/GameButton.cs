/*
 * Drives one choice button. setText fills it from a Punchline, resize fits its height to the text,
 * and a click hands the stored punchline to GameManager before switching turn. deactivate blanks
 * the label and portrait, makes the graphic transparent, collapses the height to zero and disables
 * interaction, keeping the object active only when asked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : MenuAction
{
    #region Variables
    private Text _text;
    private Button _button;
    private Image _portrait;
    private Punchline _currentPunchline;
    private RectTransform _rectTransform;

    #endregion

    #region Methods
    public Punchline currentPunchline
    {
        get
        {
            return _currentPunchline;
        }
    }
    public RectTransform rectTransform
    {
        get
        {
            return _rectTransform;
        }
    }

    /// <summary>
    /// Awake needs a Text among the children, a Button on this object and a child named portrait
    /// that holds an Image.
    /// </summary>
    void Awake()
    {
        _text = GetComponentInChildren<Text>();
        _button = GetComponent<Button>();
        _portrait = transform.FindChild("portrait").GetComponent<Image>();
        _rectTransform = GetComponent<RectTransform>();
    }
    public void deactivate(bool stayActive)
    {
        _button.interactable = false;
        Color newColor = Color.white;
        newColor.a = 0;
        // Zero alpha hides the button graphic without disabling it.
        _button.targetGraphic.color = newColor;

        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);

        _text.text = string.Empty;
        _portrait.enabled = false;
        this.gameObject.SetActive(stayActive);
    }
    public void setText(Punchline punchline)
    {
        this.gameObject.SetActive(true);
        _button.interactable = true;
        _button.targetGraphic.color = Color.white;
        _currentPunchline = punchline;

        // Only the shown label goes through RegexManager. currentPunchline keeps the untreated
        // punchline for onClick.
        _text.text = RegexManager.instance.regularExpressionTreatment(punchline.text);
        _portrait.enabled = false;

        // The portrait stays hidden unless speakTo is non-empty, and speakTo is then the key for
        // the sprite lookup.
        if (string.IsNullOrEmpty(punchline.speakTo) == false)
        {
            _portrait.enabled = true;
            _portrait.sprite = PortraitsContainer.instance.getSprite(punchline.speakTo);
        }
    }
    public void setColor(Color color)
    {
        _text.color = color;
    }
    public float resize()
    {
        // The new height is the text's preferred height plus settings.buttonsOffset. For example,
        // 120 plus 80 gives 200, which is returned.
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _text.preferredHeight + ValuesManager.instance.settings.buttonsOffset);
        return _rectTransform.rect.height;
    }
    public bool isInteractable()
    {
        return _button.interactable;
    }
    public void onClick()
    {
        // selectedPunchline is stored before switchTurn runs, so the turn switch already sees this
        // button's punchline.
        GameManager.instance.selectedPunchline = _currentPunchline;
        GameManager.instance.switchTurn();
    }
    #endregion
}
