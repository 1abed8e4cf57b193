/*
 * A singleton base for the message feed, whose behaviour is mostly virtual hooks with empty or
 * fixed bodies that a subclass can override. addNewMessage records whether the last message was a
 * non-neutral punchline. applyEndingFunctions runs the queued SpecialMessageFeature entries on a
 * message's rect. resizeScrollRect fires onResizeRect when animation is requested.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TextUpdater : MonoBehaviour
{
    private static TextUpdater _instance;

    public enum AnchorType
    {
        Left,
        Right,
        Center,
    }
    
    [Header("General Settings")]
    public RectTransform buttons;
    public RectTransform resetButton;
    public RectTransform waitingFeedback;
    public RectTransform otherPlayerTurnFeedback;

    bool _lastWasPlayerPunchline;
    protected RectTransform _canvas;
    protected RectTransform _transform;
    protected RectTransform _toAdd;
    protected List<SpecialMessageFeature> _featuresToAdd;

    [Header("Animations")]
    public UnityEvent onResizeRect = new UnityEvent();

    public static TextUpdater instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TextUpdater>();

                if (_instance == null)
                    _instance = GameObject.Find("content").AddComponent<TextUpdater>();
            }
            return _instance;
        }
    }

    #region GETTERS AND SETTERS
    public bool lastWasPlayerPunchline
    {
        get
        {
            return _lastWasPlayerPunchline;
        }
    }
    public RectTransform toAdd
    {
        get
        {
            return _toAdd;
        }
    }
    #endregion

    #region INITIALIZING
    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            // A second instance removes only this component, and the return skips the setup below.
            DestroyImmediate(this);
            return;
        }
        _transform = GetComponent<RectTransform>();
        // Needs a Canvas among this object's parents; its rect is kept as _canvas.
        _canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        _featuresToAdd = new List<SpecialMessageFeature>();
    }
    #endregion

    #region RECT TRANSFORM MANAGEMENT
    public virtual bool isEmpty()
    {
        return false;
    }
    public virtual bool isAtBottom(float percent)
    {
        return true;
    }
    #endregion

    #region ADDING AND MODIFYING
    public virtual void addNewMessage(string text, string tilesType, bool isPunchline, bool isNeutral, string punchlineID = "")
    {
        // Null or empty text is ignored and leaves lastWasPlayerPunchline unchanged.
        if (string.IsNullOrEmpty(text))
            return;

        _lastWasPlayerPunchline = false;
        // Only a punchline that isn't neutral counts as the player's, so neutral lines and plain
        // messages reset the flag to false.
        if (isPunchline && !isNeutral)
            _lastWasPlayerPunchline = true;
    }

    public virtual void addNewPicture(Sprite picture, float ratio, string punchlineID)
    {
    }

    protected void applyEndingFunctions(RectTransform rT)
    {
        // Applies each queued feature in list order to the message's rect.
        foreach(SpecialMessageFeature feature in _featuresToAdd)
        {
            feature.apply(rT);
        }
    }

    public virtual void activateResetButton()
    {
        
    }
    public virtual void activateWaitingFeedback(bool value)
    {

    }
    public virtual void activateOtherPlayerTurnFeedback(bool value)
    {

    }

    protected virtual void updateButtonsPosition()
    {
        if (buttons == null)
            return;
    }
    #endregion

    #region RESIZER CALL
    public void resizeScrollRect()
    {
        // Once the game has ended the reset button is passed in to be included; otherwise null is
        // passed.
        resizeScrollRect(GameManager.instance.end ? resetButton : null, true);
    }
    protected virtual void resizeScrollRect(RectTransform toAdd, bool animate = true)
    {
        // The event is only raised when animation is asked for; the base does no resizing itself.
        if (animate)
        {
            onResizeRect.Invoke();
        }
    }
    public virtual void resizeAndReplaceScrollRect()
    {

    }
    #endregion
}
