using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Network manager.
/// </summary>
public class AsynchronousNetworkManager : MonoBehaviour
{
    #region Private attributes

    private static AsynchronousNetworkManager _instance;

    /// <summary>
    /// The id of the current room.
    /// </summary>
    private int _roomID = -1;

    /// <summary>
    /// The id of the player.
    /// </summary>
    private int _playerID = -1;

    /// <summary>
    /// The error message.
    /// </summary>
    private string _errorMessage = string.Empty;

    /// <summary>
    /// The asynchronous text.
    /// </summary>
    private string _text = string.Empty;

    /// <summary>
    /// Only one pair of callbacks is held; a new request started before the last one ends replaces
    /// them.
    /// </summary>
    private Action _onCallbackSuccess;

    private Action _onCallbackFailure;

    /// <summary>
    /// Is this player the first one?
    /// </summary>
    private bool _isFirstPlayer;

    /// <summary>
    /// The random seed.
    /// </summary>
    private int _seed;

    /// <summary>
    /// Set when the other side has closed the room, as read by the receiver.
    /// </summary>
    public bool isClosed = false;

    /// <summary>
    /// The network state.
    /// </summary>
    private NetworkState _state;

    #endregion

    #region Events

    public event Action<NetworkState> eventSwitchNetworkState;

    public event Action eventReset;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static AsynchronousNetworkManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AsynchronousNetworkManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("[NETWORK_MANAGER]").AddComponent<AsynchronousNetworkManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Gets the room identifier.
    /// </summary>
    /// <value>The room identifier.</value>
    public int roomID
    {
        get
        {
            return _roomID;
        }
    }

    /// <summary>
    /// Gets the player identifier.
    /// </summary>
    /// <value>The player identifier.</value>
    public int playerID
    {
        get
        {
            return _playerID;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is first player.
    /// </summary>
    /// <value><c>true</c> if this instance is first player; otherwise, <c>false</c>.</value>
    public bool isFirstPlayer
    {
        get
        {
            return _isFirstPlayer;
        }
    }

    /// <summary>
    /// Gets the seed.
    /// </summary>
    /// <value>The seed.</value>
    public int seed
    {
        get
        {
            return _seed;
        }
    }

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>The state.</value>
    public NetworkState state
    {
        get
        {
            return _state;
        }
        set
        {
            // The event fires only on a real change, so setting the same state again does not
            // notify listeners.
            if(_state == value)
            {
                return;
            }

            _state = value;

            if(eventSwitchNetworkState != null)
            {
                eventSwitchNetworkState(_state);
            }
        }
    }

    /// <summary>
    /// Gets the error message.
    /// </summary>
    /// <value>The error message.</value>
    public string errorMessage
    {
        get
        {
            return _errorMessage;
        }
    }

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <value>The text.</value>
    public string text
    {
        get
        {
            return _text;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initialization.
    /// </summary>
    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            // A duplicate removes itself so the persistent instance keeps its IDs and callbacks.
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Reset data.
    /// </summary>
    public void reset()
    {
        // Only the room is cleared; the player ID stays, and the cleared state is written to disk
        // at once.
        _roomID = -1;
        isClosed = false;
        NetworkDataManager.instance.save();

        if(eventReset != null)
        {
            eventReset.Invoke();
        }
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void loadData(NetworkData data)
    {
        // A null argument leaves the current values as they are.
        if(data == null)
        {
            return;
        }

        _roomID = data.roomID;
        _playerID = data.playerID;
        _isFirstPlayer = data.isFirstPlayer;
        _seed = data.seed;
    }

    /// <summary>
    /// Raises the switch turn event.
    /// </summary>
    /// <param name="punchlineToSend">Punchline to send.</param>
    public void onSwitchTurn(int punchlineToSend)
    {
        // While restoring a saved game, replayed turns must not be sent to the server again.
        if(ValuesManager.instance.retrieving)
        {
            return;
        }

        switch(state)
        {
            case NetworkState.Sender:
                send(punchlineToSend);
                break;

            case NetworkState.Receiver:
                break;
        }
    }

    /// <summary>
    /// Switchs the state.
    /// </summary>
    public void switchState()
    {
        if(state == NetworkState.Receiver)
        {
            state = NetworkState.Sender;
        }
        else
        {
            state = NetworkState.Receiver;
        }
    }

    /// <summary>
    /// Adds the new player to data base.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void addNewPlayerToDataBase(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;

        // -1 means not yet registered; otherwise the stored ID is checked first and is registered
        // anew only if the server does not know it.
        if(playerID == -1)
        {
            StartCoroutine("addNewPlayerToDataBaseCoroutine");
        }
        else
        {
            StartCoroutine("findExistingPlayerCoroutine");
        }
    }

    /// <summary>
    /// Finds and existing player from its ID.
    /// </summary>
    /// <returns>Iterator.</returns>
    private IEnumerator findExistingPlayerCoroutine()
    {
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "findExistingPlayer/" + playerID);

        yield return www;

        if(string.IsNullOrEmpty(www.error))
        {
            bool playerExists;
            // The server must answer "true" or "false"; any other body counts as a failure.
            if(bool.TryParse(www.text, out playerExists))
            {
                if(playerExists)
                {
                    executeCallbackSuccess();
                }
                else
                {
                    StartCoroutine("addNewPlayerToDataBaseCoroutine");
                }
            }
            else
            {
                executeCallbackFailure();
            }
        }
        else
        {
            executeCallbackFailure();
        }
    }

    /// <summary>
    /// Adds a new player on the server.
    /// </summary>
    /// <returns>Iterator.</returns>
    private IEnumerator addNewPlayerToDataBaseCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("pseudo", "PlayerTest");
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "addnewplayer", form);
        yield return www;

        if(!string.IsNullOrEmpty(www.error))
        {
            _errorMessage = www.error;
            executeCallbackFailure();
        }
        else
        {
            // When the body is not a number, TryParse sets the player ID to 0, and that value is
            // saved anyway.
            int.TryParse(www.text, out _playerID);
            NetworkDataManager.instance.save();
            executeCallbackSuccess();
        }
    }

    /// <summary>
    /// Removes the player from data base.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void removePlayerFromDataBase(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;

        // With no player there is nothing to remove, so a registration under way is stopped and
        // success is reported.
        if(_playerID == -1)
        {
            StopCoroutine("addNewPlayerToDataBaseCoroutine");
            executeCallbackSuccess();
        }
        else
        {
            StartCoroutine("removePlayerFromDataBaseCoroutine");
        }
    }

    /// <summary>
    /// Removes the player from data base coroutine.
    /// </summary>
    /// <returns>Iteetor.</returns>
    private IEnumerator removePlayerFromDataBaseCoroutine()
    {
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "removeplayer/" +  _playerID);
        yield return www;
        if(!string.IsNullOrEmpty(www.error))
        {
            executeCallbackFailure();
        }
        else
        {
            // The room is cleared and saved before success is reported.
            reset();
            executeCallbackSuccess();
        }
    }

    /// <summary>
    /// Enters the waiting room.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void enterWaitingRoom(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;
        StartCoroutine("enterWaitingRoomCoroutine");
    }

    /// <summary>
    /// Enters the waiting room coroutine.
    /// </summary>
    /// <returns>The waiting room coroutine.</returns>
    private IEnumerator enterWaitingRoomCoroutine()
    {
        WWWForm form = new WWWForm();
        // The server receives which data file this client loaded.
        form.AddField("file_version", ValuesManager.instance.settings.fileToLoad);

        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "enterwaitingroom/" + _playerID, form);
        yield return www;

        if(!string.IsNullOrEmpty(www.error))
        {
            executeCallbackFailure();
        }
        else
        {
            executeCallbackSuccess();
        }
    }

    /// <summary>
    /// Exits the waiting room.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void exitWaitingRoom(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;
        StartCoroutine("exitWaitingRoomCoroutine");
    }

    /// <summary>
    /// Exits the waiting room coroutine.
    /// </summary>
    /// <returns>The waiting room coroutine.</returns>
    private IEnumerator exitWaitingRoomCoroutine()
    {
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "exitwaitingroom/" + playerID);
        yield return www;

        if(!string.IsNullOrEmpty(www.error))
        {
            executeCallbackFailure();
        }
        else
        {
            executeCallbackSuccess();
        }
    }

    /// <summary>
    /// Find a partner for this player.
    /// </summary>
    public IEnumerator findPartnerCoroutine()
    {
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "findpartner/" + _playerID);

        yield return www;

        if(string.IsNullOrEmpty(www.error))
        {
            string[] responseParts = www.text.Split('|');
            bool success;
            // Expected answer: success|roomID|isFirstPlayer|seed. Otherwise nothing changes and
            // the room ID stays -1, which the polling loop reads as not found yet.
            if(responseParts.Length >= 4 && bool.TryParse(responseParts[0], out success) && success)
            {
                int.TryParse(responseParts[1], out _roomID);
                bool.TryParse(responseParts[2], out _isFirstPlayer);
                int.TryParse(responseParts[3], out _seed);
                // Saved so that a restarted client can resume this room.
                NetworkDataManager.instance.save();
                // The first player sends first and the other waits for input.
                if(_isFirstPlayer)
                {
                    state = NetworkState.Sender;
                }
                else
                {
                    state = NetworkState.Receiver;
                }
            }
        }
    }

    /// <summary>
    /// Closes the room.
    /// </summary>
    public void closeRoom(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;

        StartCoroutine("closeRoomCoroutine");
    }

    private IEnumerator closeRoomCoroutine()
    {
        WWW www = new WWW(ValuesManager.instance.fullserverURL+"close/"+roomID);
        yield return www;

        if(string.IsNullOrEmpty(www.error))
        {
            reset();
            executeCallbackSuccess();
        }
        else
        {
            executeCallbackFailure();
        }
    }

    /// <summary>
    /// Send the specified contact from playerID.
    /// </summary>
    /// <param name="punchlineToSend">The id of the punchline to send.</param>
    public void send(int punchlineToSend)
    {
        // Fire and forget: the result of the request is not checked and no callback runs.
        StartCoroutine(sendCoroutine(punchlineToSend));
    }

    /// <summary>
    /// Sends the coroutine.
    /// </summary>
    /// <param name="punchlineToSend">Contact to send.</param>
    /// <returns>Iterator.</returns>
    private IEnumerator sendCoroutine(
        int punchlineToSend)
    {
        WWWForm form = new WWWForm();
        form.AddField("playerID", playerID);
        form.AddField("punchline", punchlineToSend);

        WWW www = new WWW(
            ValuesManager.instance.fullserverURL+
            "send/" + roomID,
            form);
        yield return www;
    }

    /// <summary>
    /// Receive contact frome the other player knowing our player ID.
    /// </summary>
    /// <param name="onEnd">Method to call when received.</param>
    public IEnumerator receiveCoroutine(Action<string> onEnd)
    {
        WWWForm form = new WWWForm();
        form.AddField("playerID", playerID);

        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "receive/" + roomID,
            form);
        yield return www;

        // On a network error the callback is skipped, so the caller simply retries in its loop.
        if(string.IsNullOrEmpty(www.error) && onEnd != null)
        {
            onEnd(www.text);
        }
    }

    /// <summary>
    /// Retrieves contacts from start.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void retrievePunchlinesFromStart(Action onSuccess, Action onFailure)
    {
        _onCallbackSuccess = onSuccess;
        _onCallbackFailure = onFailure;
        StartCoroutine("retrievePunchlinesFromStartCoroutine");
    }

    /// <summary>
    /// Retrieves punchlines from start coroutine.
    /// </summary>
    /// <returns>The punchlines from start coroutine.</returns>
    private IEnumerator retrievePunchlinesFromStartCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("playerID", playerID);
        WWW www = new WWW(
            ValuesManager.instance.fullserverURL +
            "retrieve/" + roomID,
            form);
        yield return www;

        if(string.IsNullOrEmpty(www.error))
        {
            // "deleted" clears the text to null and still reports success, so the caller must
            // handle null text.
            if(www.text == "deleted")
            {
                _text = null;
            }
            else
            {
                _text = www.text;
                // The turn role is set again from the saved first player flag.
                if(_isFirstPlayer)
                {
                    state = NetworkState.Sender;
                }
                else
                {
                    state = NetworkState.Receiver;
                }
            }
            executeCallbackSuccess();
        }
        else
        {
            _text = null;
            executeCallbackFailure();
        }
    }

    /// <summary>
    /// Executes the callback success.
    /// </summary>
    private void executeCallbackSuccess()
    {
        if(_onCallbackSuccess != null)
        {
            _onCallbackSuccess.Invoke();
        }
    }

    /// <summary>
    /// Executes the callback failure.
    /// </summary>
    private void executeCallbackFailure()
    {
        if(_onCallbackFailure != null)
        {
            _onCallbackFailure.Invoke();
        }
    }

    #endregion
}
