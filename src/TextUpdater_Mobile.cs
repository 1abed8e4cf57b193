/*
 * Builds the mobile feed as a column of pooled chunks inside a content rect. Each message or
 * picture goes into the current chunk, and a new chunk is taken from ObjectsPooler once the
 * current one holds settings.messagesPerChunk. Each reported height change grows _yValue and the
 * content height, moves the buttons and resizes the scroll rect. Chunks are chained through
 * eventResizeOrMove: an older chunk's event calls the next chunk's replaceChunk, and only the
 * newest chunk reports to onChunkChange. Feedback items and the reset button are placed at the
 * content's bottom edge before the scroll rect is sized to include them.
 */
using UnityEngine;

public class TextUpdater_Mobile : TextUpdater
{
    private RectTransform _punchlinesContainer;
    /// <summary>
    /// Running content height, summed from every reported delta. Each new chunk is placed at minus
    /// this value.
    /// </summary>
    private float _yValue;
    private Chunk _currentChunk;
    /// <summary>
    /// Count of chunks taken so far, used to name them.
    /// </summary>
    private int _chunksNb;
    #region Methods
    protected override void Awake()
    {
        base.Awake();

        _punchlinesContainer = transform.FindChild("content").GetComponent<RectTransform>();
    }
    /// <summary>
    /// The feed stays empty until the first non-blank message or non-null picture creates a chunk.
    /// </summary>
    public override bool isEmpty()
    {
        return _currentChunk == null;
    }
    public override bool isAtBottom(float percent)
    {
        percent = Mathf.Clamp01(percent);
        // Compares the rect's bottom edge (anchored y minus height) with the canvas bottom,
        // allowing percent of a canvas height below it. For example, with a 1600 canvas and
        // percent .1, the bottom must sit at or above -1760.
        return _transform.anchoredPosition.y - _transform.rect.height >= -_canvas.rect.height - _canvas.rect.height * percent;
    }
    public override void addNewMessage(string text, string tilesType, bool isPunchline, bool isNeutral, string punchlineID = "")
    {
        base.addNewMessage(text, tilesType, isPunchline, isNeutral, punchlineID);

        // Missing or blank text is dropped after the base call, so it adds no height and starts no
        // chunk.
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        int deltaSize;

        getChunk().addMessage(text, tilesType, isPunchline, isNeutral, punchlineID, out deltaSize);
        updateRect(deltaSize);
    }
    public override void addNewPicture(Sprite picture, float ratio, string punchlineID)
    {
        base.addNewPicture(picture,ratio,punchlineID);

        // A null picture is dropped after the base call, just as blank text is.
        if(picture == null)
        {
            return;
        }

        int deltaSize;
        getChunk().addPicture(picture, ratio, punchlineID, out deltaSize);
        updateRect(deltaSize);
    }
    /// <summary>
    /// Grows the content rect by the delta and moves the buttons under it. Unless retrieving is
    /// set, it also resizes the scroll rect with no extra item.
    /// </summary>
    private void updateRect(float deltaSize)
    {
        _yValue += deltaSize;
        _punchlinesContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _yValue);

        updateButtonsPosition();

        if (ValuesManager.instance.retrieving == false)
        {
            resizeScrollRect(null);
        }
    }
    private Chunk getChunk()
    {
        // The current chunk is reused until it holds messagesPerChunk messages, 20 by default. The
        // next one then starts a new chunk.
        if (_currentChunk != null && _currentChunk.messagesNumber() < ValuesManager.instance.settings.messagesPerChunk)
        {
            return _currentChunk;
        }

        Chunk oldChunk = _currentChunk;

        // The pool must have a prefab named chunk.
        _currentChunk = ObjectsPooler.instance.instantiate("chunk").GetComponent<Chunk>();
        _currentChunk.name = "chunk_" + _chunksNb;
        _currentChunk.rectTransform.SetParent(_punchlinesContainer);
        _currentChunk.setup(_punchlinesContainer.rect.width, _transform);
        // The new chunk starts right under the existing content.
        _currentChunk.rectTransform.anchoredPosition = Vector2.down * _yValue;
        _chunksNb++;

        // The previous chunk now drives the new chunk's replaceChunk and stops reporting to
        // onChunkChange, so onChunkChange hears only from the newest chunk.
        if (oldChunk != null)
        {
            oldChunk.eventResizeOrMove += _currentChunk.replaceChunk;
            oldChunk.eventResizeOrMove -= onChunkChange;
        }

        _currentChunk.eventResizeOrMove += onChunkChange;

        return _currentChunk;
    }
    /// <summary>
    /// Applies a chunk's height change the way updateRect does, but re-places the last extra item
    /// (_toAdd) under the content and resizes without animation.
    /// </summary>
    private void onChunkChange(float delta)
    {
        _yValue += delta;
        _punchlinesContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _yValue);

        updateButtonsPosition();

        if (_toAdd != null)
        {
            _toAdd.anchoredPosition = Vector2.up * (_punchlinesContainer.anchoredPosition.y - _punchlinesContainer.rect.size.y);
        }

        resizeScrollRect(_toAdd, false);
    }
    public override void activateResetButton()
    {
        base.activateResetButton();

        if (resetButton == null)
        {
            return;
        }

        resetButton.gameObject.SetActive(true);
        // Items go at the content's bottom edge: its anchored y minus its height. For example, y 0
        // and height 900 give -900.
        resetButton.anchoredPosition = Vector2.up * (_punchlinesContainer.anchoredPosition.y - _punchlinesContainer.rect.size.y);
        resizeScrollRect(resetButton);
    }
    public override void activateWaitingFeedback(bool value)
    {
        base.activateWaitingFeedback(value);

        if (waitingFeedback == null)
        {
            return;
        }


        // Hiding needs no resize. Only showing places the feedback under the content and grows the
        // scroll rect around it.
        waitingFeedback.gameObject.SetActive(value);

        if (value == false)
        {
            return;
        }


        waitingFeedback.anchoredPosition = Vector2.up * (_punchlinesContainer.anchoredPosition.y - _punchlinesContainer.rect.size.y);
        resizeScrollRect(waitingFeedback);
    }
    public override void activateOtherPlayerTurnFeedback(bool value)
    {
        base.activateOtherPlayerTurnFeedback(value);

        if (otherPlayerTurnFeedback == null)
        {
            return;
        }


        otherPlayerTurnFeedback.gameObject.SetActive(value);

        if (value == false)
        {
            return;
        }


        otherPlayerTurnFeedback.anchoredPosition = Vector2.up * (_punchlinesContainer.anchoredPosition.y - _punchlinesContainer.rect.size.y);
        resizeScrollRect(otherPlayerTurnFeedback);
    }
    protected override void updateButtonsPosition()
    {
        base.updateButtonsPosition();

        if (buttons == null)
        {
            return;
        }

        // The buttons sit distanceBetweenMessagesAndButtons below the content's bottom edge. For
        // example, content at 0 with height 900 and a gap of 10 puts them at -910.
        buttons.anchoredPosition =
            Vector2.up * (_punchlinesContainer.anchoredPosition.y - _punchlinesContainer.rect.height) +
            Vector2.down * ValuesManager.instance.settings.distanceBetweenMessagesAndButtons;

    }
    protected override void resizeScrollRect(RectTransform toAdd, bool animate = true)
    {
        // _toAdd remembers the extra item so onChunkChange can re-place it later.
        _toAdd = toAdd;

        // The needed height is the content offset plus the content height, plus either the extra
        // item and distanceBetweenButtons or the buttons block. For example, offset 0, content
        // 900, item 50 and gap 30 give 980.
        float yValue = Mathf.Abs(_punchlinesContainer.anchoredPosition.y) + _punchlinesContainer.rect.size.y;

        if (toAdd != null)
        {
            yValue += toAdd.rect.size.y + ValuesManager.instance.settings.distanceBetweenButtons;
        }
        else if (buttons != null)
        {
            // A buttons block with zero height adds no gap.
            if(buttons.rect.size.y != 0f)
                yValue += ValuesManager.instance.settings.distanceBetweenMessagesAndButtons;


            yValue += buttons.rect.size.y;
        }

        _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,yValue);

        base.resizeScrollRect(toAdd, animate);
    }
    public override void resizeAndReplaceScrollRect()
    {
        base.resizeAndReplaceScrollRect();
        resizeScrollRect(null, false);

        // Resize without animation first. The rect is moved only if its bottom sits below the
        // canvas bottom; it is then shifted so the two line up.
        if (_transform.anchoredPosition.y - _transform.rect.size.y > -_canvas.rect.height)
        {
            return;
        }

        // value is how far the bottom sits under the canvas bottom. For example, y 0, height 2000
        // and canvas 1600 give 400, which moves the rect to y 400 so its bottom meets -1600.
        float value = -_transform.anchoredPosition.y + _transform.rect.size.y - _canvas.rect.height;
        _transform.anchoredPosition += Vector2.up * value;
    }
    #endregion
}
