/*
 * Loads the dialogue lines of an XML game-data file and picks which lines can be offered next.
 * Each load replaces the current array, and children ids index into that array. Each loaded array
 * is also appended to a history list, so feed ids of the form "file:line" can still be resolved
 * after a later load. nextTurn filters a line's children by use, the current player's tags and
 * counter conditions. It then drops neutral lines when more than one candidate is left, shuffles,
 * and moves higher-priority lines forward. Ban tags form a separate list that Simulation copies
 * and restores.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.Linq;

public class SearchEngine : MonoBehaviour
{
    private static SearchEngine _instance;

    /// <summary>
    /// The current file's lines in XML order; a line's position here is its id and is what children
    /// ids refer to.
    /// </summary>
    private Punchline[] _punchlines;
    /// <summary>
    /// Every lines file loaded so far, in load order: the feed's ids name a line by its file's
    /// place here, so a line shown before a GoTo is still found after it.
    /// </summary>
    private List<Punchline[]> _loadedFiles = new List<Punchline[]>();
    private List<string> _banTags;

    #region GETTERS AND SETTERS
    public static SearchEngine instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SearchEngine>();

                if (_instance == null)
                    _instance = new GameObject("[SEARCH_ENGINE]").AddComponent<SearchEngine>();
            }
            return _instance;
        }
    }

    public Punchline[] punchlines
    {
        get
        {
            return _punchlines;
        }
        set
        {
            _punchlines = value;
        }
    }
    public List<string> banTags
    {
        get
        {
            return _banTags;
        }
    }
    #endregion

    #region LOADING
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
        _banTags = new List<string>();
    }
    public void loadPunchlines()
    {
        loadPunchlines(ValuesManager.instance.settings.fileToLoad);
    }
    public void loadPunchlines(string fileName)
    {
        // For "Act1/Intro" the resource is "Lines/Act1/Intro/Intro_game-data": the folder, then
        // the last path segment again with the suffix.
        string[] fileName_Parts = fileName.Split('/');
        Debug.Log("Lines/" + fileName + "/" + fileName_Parts[fileName_Parts.Length - 1] + "_game-data");
        TextAsset textFileAsset = (TextAsset)Resources.Load("Lines/" + fileName + "/" + fileName_Parts[fileName_Parts.Length - 1] + "_game-data");
        XmlDocument xml = new XmlDocument();
        xml.LoadXml(textFileAsset.text);

        XmlNode xml_punchlines = xml.DocumentElement.SelectSingleNode("/VPXMLPunchlinesContainer/punchlines");

        _punchlines = new Punchline[xml_punchlines.ChildNodes.Count];

        int i = 0;
        foreach (XmlNode punchline in xml_punchlines)
        {
            _punchlines[i] = new Punchline(punchline);
            i++;
        }
        // Appended on every call, so loading the same file twice adds a second entry with its own
        // file index.
        _loadedFiles.Add(_punchlines);
    }

    public int getPunchlineID(Punchline punchline)
    {
        // Searches only the current file and returns -1 when the line isn't there.
        for (int i = 0; i < _punchlines.Length; i++)
        {
            if (_punchlines[i] == punchline)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The feed's id of a line, "FILE:ID", FILE being its file's place in the load order.
    /// </summary>
    public string getFeedID(Punchline punchline)
    {
        // Searched newest file first, for example "2:15" is the sixteenth line of the third file
        // loaded; an unknown line gives an empty string.
        for (int i = _loadedFiles.Count - 1; i >= 0; i--)
        {
            int id = System.Array.IndexOf(_loadedFiles[i], punchline);
            if (id >= 0)
                return i + ":" + id;
        }
        return string.Empty;
    }

    /// <summary>
    /// The line of a feed id made by getFeedID.
    /// </summary>
    public Punchline getPunchline(string feedID)
    {
        string[] parts = feedID.Split(':');
        // For "1:4" this reads index 1 of the history, then its line at index 4.
        return _loadedFiles[int.Parse(parts[0])][int.Parse(parts[1])];
    }

    public Punchline getFirstPunchlineWithTag(string tag)
    {
        // Searches the current file in XML order and returns null when no line has the tag.
        for (int i = 0; i < _punchlines.Length; i++)
        {
            if (_punchlines[i].isTagged(tag))
                return _punchlines[i];
        }
        return null;
    }
    #endregion
    #region SEARCH
    public Punchline[] firstTurn()
    {
        List<Punchline> toReturn = new List<Punchline>();

        for (int i = 0; i < punchlines.Length; i++)
        {
            // Returns every Start-tagged line in file order; none gives an empty array.
            if (_punchlines[i].isTagged("Start"))
                toReturn.Add(_punchlines[i]);
        }
        return toReturn.ToArray();
    }
    public Punchline[] nextTurn()
    {
        return nextTurn(GameManager.instance.selectedPunchline);
    }
    public Punchline[] nextTurn(Punchline punchline)
    {
        List<Punchline> toReturn = new List<Punchline>();

        // Children are ids into the current file, so the parent line must come from that file.
        int[] childrenID = punchline.children;
        for (int iChildren = 0, lChildren = childrenID.Length; iChildren < lChildren; iChildren++)
        {
            if (_punchlines[childrenID[iChildren]].wasUsed)
                continue;
            bool tagConditionsMet = false;
            bool countersConditionsMet = false;
            // A line with no tags passes; otherwise the current player must hold every one of its
            // tags.
            if (_punchlines[childrenID[iChildren]].tags.Length == 0)
            {
                tagConditionsMet = true;
            }
            else
            {
                bool fitWithThem = true;
                for (int jTag = 0; jTag < _punchlines[childrenID[iChildren]].tags.Length; jTag++)
                {
                    if (!GameManager.instance.currentPlayer.containsTag(_punchlines[childrenID[iChildren]].tags[jTag]))
                    {
                        fitWithThem = false;
                        break;
                    }
                }
                if (fitWithThem)
                {
                    tagConditionsMet = true;
                }
            }
            if (_punchlines[childrenID[iChildren]].counters.Length == 0)
            {
                countersConditionsMet = true;
            }
            else
            {
                bool fitWithThem = true;
                for (int jCounter = 0; jCounter < _punchlines[childrenID[iChildren]].counters.Length; jCounter++)
                {
                    float value;
                    // A condition only blocks when its counter exists and CompareTo fails; a
                    // counter that isn't found lets the line through.
                    if (CountersManager.instance.getCounterValue(_punchlines[childrenID[iChildren]].counters[jCounter].name, out value) && !_punchlines[childrenID[iChildren]].counters[jCounter].CompareTo(value))
                    {
                        fitWithThem = false;
                        break;
                    }
                }
                if (fitWithThem)
                {
                    countersConditionsMet = true;
                }
            }
            if (tagConditionsMet && countersConditionsMet)
                toReturn.Add(_punchlines[childrenID[iChildren]]);
        }

        //We remove neutrals tiles if we have every tiles available.
        int numberOfTiles = toReturn.Count;
        // Neutral lines are dropped only when two or more candidates are left. Two neutrals then
        // both go and the result is empty, while a single neutral is kept.
        if (numberOfTiles > 1)
        {
            for (int i = numberOfTiles-1; i >= 0; i--)
            {
                if (toReturn[i].isNeutral)
                    toReturn.Remove(toReturn[i]);
            }
        }
        numberOfTiles = toReturn.Count;

        if(toReturn.Count > 0)
        {
            //We shuffle the tiles
            for (int i = numberOfTiles - 1; i >= 0; i--)
            {
                // The int Range excludes its upper bound, so i + 1 lets an element stay in its own
                // slot, and at i == 0 it is swapped with itself.
                int random = UnityEngine.Random.Range(0, i + 1);
                Punchline tmpPunchline = toReturn[i];
                toReturn[i] = toReturn[random];
                toReturn[random] = tmpPunchline;
            }
            //We put the tiles with the highest priority first
            for (int i = 0; i < numberOfTiles; i++)
            {
                // Each pass i swaps in any later line that has priority over the line at i, so the
                // front holds lines nothing after them beats. Lines the check cannot order stay in
                // their shuffled order.
                for (int j = i; j < numberOfTiles; j++)
                {
                    if (toReturn[j].hasPriorityOver(toReturn[i]))
                    {
                        Punchline tmpPunchline = toReturn[i];
                        toReturn[i] = toReturn[j];
                        toReturn[j] = tmpPunchline;
                    }
                }
            }
        }
        return toReturn.ToArray();
    }
    #endregion

    #region SIMULATION TOOLS
    public void addBanTag(string tagToBan)
    {
        // Duplicates are kept as separate entries.
        _banTags.Add(tagToBan);
    }
    public void copyBanTagsFrom(List<string> from)
    {
        // Builds a fresh list, so the engine does not share the list it was copied from.
        string[] from_array = new string[from.Count];
        from.CopyTo(from_array);
        _banTags = from_array.ToList();
    }
    #endregion
}
