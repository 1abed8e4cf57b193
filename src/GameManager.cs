using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Hub of the choice game: it loads the lines, has ButtonsManager offer each turn for its mode,
/// plays the selected line into the feed and passes the turn. Only a GameManager given a mode by
/// its scene starts a game.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum Mode
    {
        None,
        Offline,
        Solo,
        Online
    }

    private static GameManager _instance;

    public static GameManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();

                if (_instance == null)
                    _instance = new GameObject("[GAME_MANAGER_FLOW]").AddComponent<GameManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set by the choice scene. A GameManager made on demand (the chat scene asks for the players)
    /// keeps None and starts nothing. ValuesManager.debugMode takes over any mode.
    /// </summary>
    [SerializeField]
    private Mode _mode = Mode.None;

    /// <summary>
    /// Line effects write the tags of RenviTecGameManager's player and ignore their player
    /// parameter, so both players share that PlayerInfo and the searches see what effects set.
    /// </summary>
    public PlayerInfo player01
    {
        get { return RenviTecGameManager.instance.player; }
    }

    public PlayerInfo player02
    {
        get { return RenviTecGameManager.instance.player; }
    }
    public List<int> receivedPunchlines = new List<int>();
    public Punchline selectedPunchline;
    public bool end;
    public bool onlyNeutralsLeft;
    public UnityEvent onEndRetrieving = new UnityEvent();
    /// <summary>
    /// Whose turn it is; a loaded checkpoint sets it back.
    /// </summary>
    [HideInInspector]
    public bool firstPlayerTurn = true;

    /// <summary>
    /// Set by goTo while a line plays: the next turn is the new file's first.
    /// </summary>
    private bool _newFile;

    public PlayerInfo currentPlayer
    {
        get { return isFirstPlayerTurn() ? player01 : player02; }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyImmediate(this);
            return;
        }
    }

    /// <summary>
    /// The lines are settings' current file: fileToLoad, which the loaders read, is set from it.
    /// Online, the room's seed makes both clients roll alike (lines roll when parsed), and a resumed
    /// room first gets its lines back from the server.
    /// </summary>
    void Start()
    {
        if (_mode == Mode.None)
        {
            return;
        }
        if (_mode == Mode.Online)
        {
            Random.InitState(AsynchronousNetworkManager.instance.seed);
        }
        ValuesManager.instance.settings.fileToLoad = ValuesManager.instance.settings.currentFile;
        SearchEngine.instance.loadPunchlines();
        CodedWordsManager.instance.loadWords();
        ButtonsManager.instance.createButtons();
        if (_mode == Mode.Online && ValuesManager.instance.retrieving)
        {
            AsynchronousNetworkManager.instance.retrievePunchlinesFromStart(onRetrieved, onRetrieved);
            return;
        }
        nextUpdate(true, Delayer.Mode.Time, 0f);
    }

    /// <summary>
    /// The room's lines, both players' in order, are queued to be replayed from the first turn.
    /// A deleted room or a failed request leaves no text: the game cannot go on.
    /// </summary>
    private void onRetrieved()
    {
        string text = AsynchronousNetworkManager.instance.text;
        if (text == null)
        {
            ValuesManager.instance.retrieving = false;
            interruption();
            return;
        }
        foreach (string id in text.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            receivedPunchlines.Add(int.Parse(id));
        }
        ValuesManager.instance.retrieving = receivedPunchlines.Count > 0;
        nextUpdate(true, Delayer.Mode.Time, 0f);
    }

    /// <summary>
    /// Plays the selected line into the feed with its effects. Its pacing is read before the turn
    /// passes: a line of this player's own comes with no wait. Then the turn passes unless the line
    /// forbids it or Simulation finds the same player chooses next, the end of turn's checkpoints
    /// are handled, and the next turn is queued on the Delayer. Online, a chosen line is sent (as
    /// the network state allows; lone neutral lines play by themselves on both sides) and the
    /// network state follows the turn.
    /// </summary>
    public void switchTurn()
    {
        Punchline punchline = selectedPunchline;
        int id = SearchEngine.instance.getPunchlineID(punchline);
        bool wasFirstPlayerTurn = firstPlayerTurn;
        _newFile = false;
        if (_mode == Mode.Online && !punchline.isNeutral)
        {
            AsynchronousNetworkManager.instance.onSwitchTurn(id);
        }
        punchline.read(null);
        float delay;
        Delayer.Mode mode = punchline.getDelayerMode(out delay);
        if (_newFile)
        {
            firstPlayerTurn = true;
        }
        else if (!punchline.hasDontSwitchPlayersEffect() && Simulation.instance.isSwitchPlayerRequired(punchline))
        {
            firstPlayerTurn = !firstPlayerTurn;
        }
        PlayerData.instance.endOfTurn();
        if (_mode == Mode.Online && firstPlayerTurn != wasFirstPlayerTurn)
        {
            AsynchronousNetworkManager.instance.switchState();
        }
        endReceived(id);
        nextUpdate(_newFile, mode, delay);
    }

    /// <summary>
    /// A received line is played once; neutral lines played between received ones leave the queue
    /// as it is. After the last one of a replay (retrieving), the feed is resized and placed once,
    /// and onEndRetrieving lets the kept background and character show.
    /// </summary>
    private void endReceived(int id)
    {
        if (receivedPunchlines.Count == 0 || receivedPunchlines[0] != id)
        {
            return;
        }
        receivedPunchlines.RemoveAt(0);
        if (receivedPunchlines.Count > 0 || !ValuesManager.instance.retrieving)
        {
            return;
        }
        ValuesManager.instance.retrieving = false;
        TextUpdater.instance.resizeAndReplaceScrollRect();
        onEndRetrieving.Invoke();
    }

    private void nextUpdate(bool first, Delayer.Mode mode, float delay)
    {
        Delayer.instance.addMethodToWaitList<ButtonsManager>(ButtonsManager.instance, updateMethod(first), null, mode, delay);
    }

    /// <summary>
    /// The ButtonsManager method offering the first or the next turn in this mode.
    /// </summary>
    private string updateMethod(bool first)
    {
        if (ValuesManager.instance.debugMode)
        {
            return first ? "firstDebugModeUpdate" : "debugModeUpdate";
        }
        switch (_mode)
        {
            case Mode.Solo:
                return first ? "firstSoloUpdate" : "soloUpdate";
            case Mode.Online:
                return first ? "firstOnlineUpdate" : "onlineUpdate";
            default:
                return first ? "firstOfflineUpdate" : "offlineUpdate";
        }
    }

    /// <summary>
    /// The scene's NetworkReceiver polls for the other player's lines.
    /// </summary>
    public void otherPlayerTurn()
    {
        TextUpdater.instance.activateOtherPlayerTurnFeedback(true);
        FindObjectOfType<NetworkReceiver>().startReceiving();
    }

    /// <summary>
    /// The other player left (or the room is gone): the game ends here.
    /// </summary>
    public void interruption()
    {
        TextUpdater.instance.activateOtherPlayerTurnFeedback(false);
        launchEnd();
    }

    public void launchEnd()
    {
        if (end)
        {
            return;
        }
        end = true;
        ButtonsManager.instance.deactivateButtons();
        EventsManager.instance.launchEnd();
        TextUpdater.instance.activateResetButton();
    }

    /// <summary>
    /// Called by a GoTo effect while its line plays: the game goes on from the Start lines of
    /// Lines/file, the first player choosing.
    /// </summary>
    public void goTo(string file)
    {
        ValuesManager.instance.settings.fileToLoad = file;
        SearchEngine.instance.loadPunchlines();
        _newFile = true;
    }

    /// <summary>
    /// Online, the server said which player this client is.
    /// </summary>
    public bool isFirstPlayer()
    {
        if (_mode == Mode.Online)
        {
            return AsynchronousNetworkManager.instance.isFirstPlayer;
        }
        return ValuesManager.instance.isPlayer01();
    }

    public bool isFirstPlayerTurn()
    {
        return firstPlayerTurn;
    }

    /// <summary>
    /// In solo and debug the one player plays both sides.
    /// </summary>
    public bool isThisPlayerTurn()
    {
        if (_mode == Mode.Solo || ValuesManager.instance.debugMode)
        {
            return true;
        }
        return isFirstPlayer() == isFirstPlayerTurn();
    }

    /// <summary>
    /// True while the last of the received lines plays.
    /// </summary>
    public bool isLastReceivedPunchline()
    {
        return receivedPunchlines.Count == 1;
    }
}
