using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Hub of the choice game (declared for the build; its behaviour comes with the choice scene).
/// </summary>
public class GameManager : MonoBehaviour
{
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

    public PlayerInfo currentPlayer
    {
        get { return isFirstPlayerTurn() ? player01 : player02; }
    }

    public void switchTurn() { }
    public void otherPlayerTurn() { }
    public void interruption() { }
    public void launchEnd() { }
    public void goTo(string file) { }
    public bool isFirstPlayer() { return true; }
    public bool isFirstPlayerTurn() { return true; }
    public bool isThisPlayerTurn() { return true; }
    public bool isLastReceivedPunchline() { return false; }
}
