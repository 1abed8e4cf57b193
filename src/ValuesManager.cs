/*
 * Holds shared runtime values in a persistent singleton: the server address and version, a
 * ValuesManagerSettings asset of layout and timing numbers, the debug flag, the current player and
 * the retrieving flag. The instance getter finds or creates the object. Awake keeps the first
 * instance across scene loads and destroys duplicates.
 */
using UnityEngine;

/// <summary>
/// An asset of tunable numbers read across the game. The int distances and offsets are summed
/// directly into UI layout heights and positions.
/// </summary>
public class ValuesManagerSettings : ScriptableObject
{
    #region Variables
    // --- LOADING VARIABLES --- //
    [HideInInspector]
    public string fileToLoad;

    // --- TEXTS VARIABLES --- //
    [Header("UI Settings")]
    public GameObject buttonPrefab;

    // --- DEBUG ---//
    [Header("Debug")]
    public bool removeSaveAtStart;

    // --- GAME VARIABLES --- //
    [Header("Game Settings")]
    public string currentFile = "Test";
    /// <summary>
    /// How many choice buttons are built; the buttons area is sized for this many.
    /// </summary>
    public int maxSentencesNumber = 10;
    public int sentencesNumber = 3;
    public float delayBetweenActions = .7f;
    public bool showPlayerText = true;
    [Range(0f, 1f)]
    public float buttonsWithRatio = .9f;
    public int distanceBetweenButtons = 30;
    public int distanceBetweenPictures = 20;
    public int distanceBetweenMessagesAndButtons = 10;
    /// <summary>
    /// Added to a choice button's text height in GameButton.resize.
    /// </summary>
    public int buttonsOffset = 80;
    public Vector2 refResolution = new Vector2(1000f, 1600f);
    [Header("UI Others")]
    public bool delayAfterBackgroundTransition = true;
    public bool deactivateButtonsAfterSelection = true;
    public float backgroundDisplayTime = 3f;
    /// <summary>
    /// The number of messages a mobile chunk holds before a new one is taken from the pool.
    /// </summary>
    public int messagesPerChunk = 20;
    [Header("Kinematics")]
    public int kinematicMessageOffset = 20;
    #endregion
}

public class ValuesManager : MonoBehaviour
{
    #region Variables
    private static ValuesManager _instance;

    [Header("Network")]
    public string serverURL = "http://localhost/";
    [SerializeField]
    private string _serverVersion = "1-0-0";

    public ValuesManagerSettings settings;

    // --- DEBUG --- //
    [HideInInspector]
    public bool debugMode = false;

    // --- PLAYERS --- //
    [HideInInspector]
    public Players player = Players.Player01;
    /// <summary>
    /// The player dropdown's index maps to this enum by value: 0 is Player01 and 1 is Player02.
    /// </summary>
    public enum Players { Player01, Player02};

    // --- RETRIEVE --- //
    [HideInInspector]
    public bool retrieving = false;
    #endregion

    #region Methods
    public static ValuesManager instance
    {
        get
        {
            // Finds an existing manager in the scene, or creates a [VALUES_MANAGER] object. A
            // created one has no settings asset assigned.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ValuesManager>();

                if (_instance == null)
                {
                    _instance = new GameObject("[VALUES_MANAGER]").AddComponent<ValuesManager>();
                }
            }


            return _instance;
        }
    }
    public string serverVersion
    {
        get
        {
            // For example, 1-0-0 gives v-1-0-0, and fullserverURL appends that and a slash to
            // serverURL.
            return "v-" + _serverVersion;
        }
    }
    public string fullserverURL
    {
        get
        {
            return serverURL + serverVersion + "/";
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
            // A duplicate destroys its whole GameObject before reaching DontDestroyOnLoad, so the
            // first instance is the one that survives scene loads.
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }
    public bool isPlayer01()
    {
        return player == Players.Player01;
    }
    public void changePlayer(int newPlayer)
    {
        // Casts the int straight to Players: 0 gives Player01 and 1 gives Player02.
        player = (Players)newPlayer;
    }
    #endregion
}
