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

    public PlayerInfo player01;
    public PlayerInfo player02;
    public List<int> receivedPunchlines = new List<int>();
    public Punchline selectedPunchline;
    public bool end;
    public bool onlyNeutralsLeft;
    public UnityEvent onEndRetrieving = new UnityEvent();

    public PlayerInfo currentPlayer
    {
        get { return player01; }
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
