/*
 * Schedules tag changes to happen after a number of turns. Each schedule is one slot across four
 * parallel lists (tag to activate, tag to deactivate, turns left, player), and removeAt keeps the
 * lists aligned. Each update call counts one turn off every slot and fires those that reach zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class TagsDelayer : MonoBehaviour {

    private static TagsDelayer _instance;

    /// <summary>
    /// Same index in all four lists is one schedule; an entry blanked to an empty string marks a
    /// tag taken over by a newer schedule.
    /// </summary>
    List<string> _tagsToActivate;
    List<string> _tagsToDeactivate;
    List<int> _turns;
    List<string> _playersToAffect;

    public static TagsDelayer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TagsDelayer>();

                if (_instance == null)
                    _instance = new GameObject("[TAGS_DELAYER]").AddComponent<TagsDelayer>();
            }
            return _instance;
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
            DestroyImmediate(gameObject);
            return;
        }

        createLists();
    }

    void createLists()
    {
        _tagsToActivate = new List<string>();
        _tagsToDeactivate = new List<string>();
        _turns = new List<int>();
        _playersToAffect = new List<string>();
    }

    public void activateDelayedTags(string tagToActivate, string tagToDeactivate, int turnsNumber, string playerToAffect)
    {
        // Rescheduling a pending tag blanks its earlier slot, so only the newest schedule applies
        // that tag, while the old slot still fires with an empty string.
        if (_tagsToActivate.Contains(tagToActivate))
            _tagsToActivate[_tagsToActivate.IndexOf(tagToActivate)] = string.Empty;
        if (_tagsToDeactivate.Contains(tagToDeactivate))
            _tagsToDeactivate[_tagsToDeactivate.IndexOf(tagToDeactivate)] = string.Empty;

        _tagsToActivate.Add(tagToActivate);
        _tagsToDeactivate.Add(tagToDeactivate);
        _turns.Add(turnsNumber);
        _playersToAffect.Add(playerToAffect);
    }

    public void update()
    {
        // Walking backwards lets removeAt drop slot i without shifting the slots not yet visited.
        for (int i = _turns.Count - 1; i >= 0; i--)
        {
            _turns[i]--;
            // With turnsNumber 2, the first update leaves 1 and the second fires it; 0 or 1 fires
            // on the first update.
            if (_turns[i] > 0)
                continue;
            Punchline.ActivateTags(_tagsToActivate[i], _playersToAffect[i]);
            Punchline.DeactivateTags(_tagsToDeactivate[i], _playersToAffect[i]);
            removeAt(i);
        }
    }

    void removeAt(int index)
    {
        _tagsToActivate.RemoveAt(index);
        _tagsToDeactivate.RemoveAt(index);
        _turns.RemoveAt(index);
        _playersToAffect.RemoveAt(index);
    }
}
