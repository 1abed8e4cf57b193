/*
 * Looks ahead from a line to predict which player can choose next, without leaving changes behind.
 * It snapshots both players' tags, the ban tags and the counters. It then follows chains where the
 * next turn is a single neutral line, playing that line's search-engine effects so later turns see
 * them. Afterwards it restores the snapshot and reads which players the remaining lines are for.
 * The on flag is true only while that walk runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Simulation : MonoBehaviour
{
    private static Simulation _instance;

    private bool _on;
    /// <summary>
    /// Caps the neutral chain at 15 steps, so a loop of single neutral lines still ends.
    /// </summary>
    private int _maxIterations = 15;

    public static Simulation instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Simulation>();

                if (_instance == null)
                    _instance = new GameObject("[SIMULATION]").AddComponent<Simulation>();
            }
            return _instance;
        }
    }

    #region GETTERS AND SETTERS
    public bool on
    {
        get
        {
            return _on;
        }
    }
    #endregion

    #region MANAGING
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

    public bool isSwitchPlayerRequired(Punchline startPunchline)
    {
        PlayerToAffect nextPlayer = launchSimulation(startPunchline);
        if (nextPlayer == PlayerToAffect.Both)
            return true;
        // Switching is needed when both players are affected, or when the result doesn't match the
        // player whose turn it is. For example, Player02 on the first player's turn gives true.
        return !((nextPlayer == PlayerToAffect.Player01 && GameManager.instance.isFirstPlayerTurn()) || (nextPlayer == PlayerToAffect.Player02 && !GameManager.instance.isFirstPlayerTurn()));
    }

    public PlayerToAffect launchSimulation(Punchline startPunchline)
    {
        _on = true;

        // Snapshots are taken before any effect runs, because playing the lines changes tags and
        // counters that nextTurn reads.
        List<string> savedPlayerOneTags = new List<string>(GameManager.instance.player01.tags);
        List<string> savedPlayerTwoTags = new List<string>(GameManager.instance.player02.tags);
        List<string> savedBanTags = new List<string>(SearchEngine.instance.banTags);
        Dictionary<string, CounterBehavior> savedCounters = new Dictionary<string, CounterBehavior>();
        CountersManager.instance.copyCountersTo(savedCounters);

        Punchline[] newPunchlines = SearchEngine.instance.nextTurn(startPunchline);
        for (int i = 0; (newPunchlines.Length == 1 && newPunchlines[0].isNeutral) && i < _maxIterations; newPunchlines = SearchEngine.instance.nextTurn(newPunchlines[0]), i++)
        {
            newPunchlines[0].playOnlySearchEngineRelativeEffects();
        }
        _on = false;

        GameManager.instance.player01.copyTagsFrom(savedPlayerOneTags);
        GameManager.instance.player02.copyTagsFrom(savedPlayerTwoTags);
        SearchEngine.instance.copyBanTagsFrom(savedBanTags);
        CountersManager.instance.copyCountersFrom(savedCounters);

        // No next line at all marks the game as having only neutrals left and lets both players
        // play.
        if (newPunchlines.Length == 0)
        {
            GameManager.instance.onlyNeutralsLeft = true;
            return PlayerToAffect.Both;
        }

        bool firstPlayerCanSelect = true;
        bool secondPlayerCanSelect = true;
        // [Player01, Player01] returns Player01, while [Player01, Player02] clears both flags and
        // returns Both.
        for (int i = 0; i < newPunchlines.Length; i++)
        {
            if (newPunchlines[i].playerToAffect == PlayerToAffect.Player01)
                secondPlayerCanSelect = false;
            if (newPunchlines[i].playerToAffect == PlayerToAffect.Player02)
                firstPlayerCanSelect = false;
            if (newPunchlines[i].playerToAffect == PlayerToAffect.Both)
                secondPlayerCanSelect = firstPlayerCanSelect = false;
        }

        if (firstPlayerCanSelect)
            return PlayerToAffect.Player01;
        if (secondPlayerCanSelect)
            return PlayerToAffect.Player02;
        return PlayerToAffect.Both;
    }
    #endregion
}
