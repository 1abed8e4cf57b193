/*
 * Keeps named snapshots of the game's state and restores them between turns. Requests only take
 * effect in endOfTurn, which saves first and loads second, so a turn that asks to record and to
 * return to the same name gets the state it has just recorded. save gathers the lines file,
 * selected line, turn, both players' tags, ban tags, counters and each line's used flag from the
 * other managers, copying the tag lists, and load writes them back into those managers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checkpoints of the game. Lines ask for them during their turn; GameManager calls endOfTurn once
/// the turn is played and passed, which records the asked checkpoint, then loads the asked one.
/// </summary>
public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// The game's state: lines file, last line, turn, tags, ban tags, counters and used lines.
    /// </summary>
    private class Checkpoint
    {
        public string file;
        public Punchline punchline;
        public bool firstPlayerTurn;
        public List<string> player01Tags;
        public List<string> player02Tags;
        public List<string> banTags;
        /// <summary>
        /// Filled by CountersManager.copyCountersTo in save.
        /// </summary>
        public Dictionary<string, CounterBehavior> counters = new Dictionary<string, CounterBehavior>();
        /// <summary>
        /// One flag per entry of SearchEngine.punchlines, by index; load reads it over the lines
        /// present after any reload, so the file must give the same number of lines in the same
        /// order.
        /// </summary>
        public bool[] used;
    }

    private static PlayerData _instance;

    public static PlayerData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerData>();

                if (_instance == null)
                    _instance = new GameObject("[PLAYER_DATA]").AddComponent<PlayerData>();
            }
            return _instance;
        }
    }

    public string checkpointToLoad;

    /// <summary>
    /// Each call to createCheckpointAtTheEndOfTurn overwrites it, so only the last name asked in a
    /// turn is recorded.
    /// </summary>
    private string _checkpointToCreate;
    /// <summary>
    /// Saving under a name already used replaces that checkpoint.
    /// </summary>
    private Dictionary<string, Checkpoint> _checkpoints = new Dictionary<string, Checkpoint>();

    public void createCheckpointAtTheEndOfTurn(string name)
    {
        _checkpointToCreate = name;
    }

    /// <summary>
    /// A checkpoint never recorded loads nothing.
    /// </summary>
    public void endOfTurn()
    {
        if (!string.IsNullOrEmpty(_checkpointToCreate))
        {
            _checkpoints[_checkpointToCreate] = save();
            // Cleared so the following turns do not record again unless asked.
            _checkpointToCreate = null;
        }
        Checkpoint checkpoint;
        // This runs after the save, so asking to create and load "A" in one turn restores the
        // state recorded a moment before; an unknown or empty name leaves the game as it is.
        if (!string.IsNullOrEmpty(checkpointToLoad) && _checkpoints.TryGetValue(checkpointToLoad, out checkpoint))
        {
            load(checkpoint);
        }
        // Cleared even when nothing matched, so a failed request does not carry into the next
        // turn.
        checkpointToLoad = null;
    }

    private Checkpoint save()
    {
        Checkpoint checkpoint = new Checkpoint();
        Punchline[] punchlines = SearchEngine.instance.punchlines;
        checkpoint.file = ValuesManager.instance.settings.fileToLoad;
        checkpoint.punchline = GameManager.instance.selectedPunchline;
        checkpoint.firstPlayerTurn = GameManager.instance.firstPlayerTurn;
        checkpoint.player01Tags = new List<string>(GameManager.instance.player01.tags);
        checkpoint.player02Tags = new List<string>(GameManager.instance.player02.tags);
        checkpoint.banTags = new List<string>(SearchEngine.instance.banTags);
        CountersManager.instance.copyCountersTo(checkpoint.counters);
        checkpoint.used = new bool[punchlines.Length];
        for (int i = 0; i < punchlines.Length; i++)
        {
            checkpoint.used[i] = punchlines[i].wasUsed;
        }
        return checkpoint;
    }

    private void load(Checkpoint checkpoint)
    {
        // The lines are reloaded only when the recorded file differs, and this must come before
        // the used flags are written, which would otherwise land on the lines being replaced.
        if (checkpoint.file != ValuesManager.instance.settings.fileToLoad)
        {
            ValuesManager.instance.settings.fileToLoad = checkpoint.file;
            SearchEngine.instance.loadPunchlines();
        }
        Punchline[] punchlines = SearchEngine.instance.punchlines;
        for (int i = 0; i < punchlines.Length; i++)
        {
            punchlines[i].wasUsed = checkpoint.used[i];
        }
        GameManager.instance.selectedPunchline = checkpoint.punchline;
        GameManager.instance.firstPlayerTurn = checkpoint.firstPlayerTurn;
        GameManager.instance.player01.copyTagsFrom(checkpoint.player01Tags);
        GameManager.instance.player02.copyTagsFrom(checkpoint.player02Tags);
        SearchEngine.instance.copyBanTagsFrom(checkpoint.banTags);
        // The manager keeps the counters it is given, so it gets copies and the checkpoint can be
        // loaded again.
        Dictionary<string, CounterBehavior> counters = new Dictionary<string, CounterBehavior>();
        foreach (KeyValuePair<string, CounterBehavior> kvp in checkpoint.counters)
        {
            counters.Add(kvp.Key, new CounterBehavior(kvp.Value));
        }
        CountersManager.instance.copyCountersFrom(counters);
    }
}
