/*
 * Drives the PC feed, which shows a single message panel instead of a growing history. Awake
 * instantiates the message template under content, anchors it at the bottom centre and points
 * FlowMessage.lastMessage at it. addNewMessage packs neutral, non-blank messages into MessageData
 * and raises onNewMessage. updateMessage matches that event's signature: it rebuilds the panel
 * through MessageCreator, sets the FlowMessage data, and its resize raises onResizeRect.
 */
using UnityEngine;
using System;

/// <summary>
/// Carries one message's arguments from addNewMessage to the onNewMessage listeners.
/// </summary>
public class MessageData
{
    public string text;
    public string tilesType;
    public bool isPunchline;
    public bool isNeutral;
    public string punchlineID;

    public void setup(string text, string tilesType, bool isPunchline, bool isNeutral, string punchlineID)
    {
        this.text = text;
        this.tilesType = tilesType;
        this.isPunchline = isPunchline;
        this.isNeutral = isNeutral;
        this.punchlineID = punchlineID;
    }
}

/// <summary>
/// A concrete subclass, so that an event with a MessageData argument can be serialized and wired in
/// the Inspector.
/// </summary>
[Serializable]
public class UnityEventAction : UnityEngine.Events.UnityEvent<MessageData> { };

public class TextUpdater_PC : TextUpdater
{
    public UnityEventAction onNewMessage;
    private RectTransform _message;
    private MessageCreator _creator;
    /// <summary>
    /// Stays true until updateMessage first runs, and isEmpty reports it.
    /// </summary>
    private bool _first = true;
    #region Methods
    protected override void Awake()
    {
        base.Awake();

        // The template must exist at this Resources path.
        GameObject prefab = (GameObject)Resources.Load("Prefabs/InGame/PC/message_template");

        _message = Instantiate(prefab).GetComponent<RectTransform>();
        _message.SetParent(this.transform.FindChild("content"));
        _message.localScale = Vector3.one;
        _message.anchoredPosition3D = Vector3.zero;
        // Bottom-centre pivot and anchors make the panel grow upward from the content's bottom.
        _message.pivot = new Vector2(.5f, 0f);
        _message.anchorMin = new Vector2(.5f, 0f);
        _message.anchorMax = new Vector2(.5f, 0f);

        buttons.anchoredPosition3D = Vector3.zero;
        // The template's FlowMessage becomes FlowMessage.lastMessage, which updateMessage later
        // fills with data.
        FlowMessage.lastMessage = _message.GetComponent<FlowMessage>();

        // Without an assigned waitingFeedback, a child named wait in the template is used and
        // hidden.
        if (waitingFeedback == null)
        {
            Transform wait = _message.FindChild("wait");
            if (wait != null)
            {
                waitingFeedback = wait.GetComponent<RectTransform>();
                waitingFeedback.gameObject.SetActive(false);
            }
        }
    }
    void Start()
    {
        // MessageCreator is looked up in Start, after Awake has built the panel.
        _creator = FindObjectOfType<MessageCreator>();
    }
    public override bool isEmpty()
    {
        return _first;
    }
    public override void addNewMessage(string text, string tilesType, bool isPunchline, bool isNeutral, string punchlineID = "")
    {
        base.addNewMessage(text, tilesType, isPunchline, isNeutral, punchlineID);

        // While retrieving, nothing is shown once GameManager holds more than one received
        // punchline. With exactly one received, the message still goes through.
        if (ValuesManager.instance.retrieving && GameManager.instance.receivedPunchlines.Count > 1)
        {
            return;
        }

        // Only neutral, non-blank messages reach onNewMessage.
        if (isNeutral == false || string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        MessageData data = new MessageData();
        data.setup(text, tilesType, isPunchline, isNeutral, punchlineID);

        onNewMessage.Invoke(data);
    }
    public void updateMessage(MessageData data)
    {
        Vector2 offset;
        AnchorType type;
        // The markup is treated as the mobile feed's chunks treat it.
        string text = RegexManager.instance.regularExpressionTreatment(data.text, ref _featuresToAdd);
        // createMessageOfType receives the current panel, and its result replaces _message.
        _message = _creator.createMessageOfType(_message.gameObject, null, "message", data.tilesType, text, out offset, out type);
        // The panel sits distanceBetweenMessagesAndButtons above its bottom anchor.
        _message.anchoredPosition3D = Vector3.up * ValuesManager.instance.settings.distanceBetweenMessagesAndButtons;

        // The data is set on FlowMessage.lastMessage.
        FlowMessage.lastMessage.setupData(data.punchlineID, data.tilesType, data.isPunchline, data.isNeutral, false, _creator);

        _first = false;
        resizeScrollRect();
    }
    public override void activateResetButton()
    {
        base.activateResetButton();

        if (resetButton == null)
        {
            return;
        }

        resetButton.gameObject.SetActive(true);
        // The reset button is shown and included in the resize, but unlike the mobile feed it is
        // not repositioned.
        resizeScrollRect(resetButton);
    }
    public override void activateWaitingFeedback(bool value)
    {
        base.activateWaitingFeedback(value);

        if (waitingFeedback == null)
        {
            return;
        }


        waitingFeedback.gameObject.SetActive(value);

        if (value == false)
        {
            return;
        }

        resizeScrollRect(waitingFeedback);
    }
    protected override void resizeScrollRect(RectTransform toAdd, bool animate = true)
    {
        base.resizeScrollRect(toAdd, animate);

        // Unlike the mobile feed, base sizing runs first, then _toAdd is stored and onResizeRect
        // is raised.
        _toAdd = toAdd;
        onResizeRect.Invoke();
    }
    #endregion

}
