/*
 * Rewrites custom angle-bracket tags in message text into displayable text. Unity rich-text color
 * tags come out for styled words, and tags whose values come from other managers are replaced by
 * those values. The full parse also gathers SpecialMessageFeature entries that describe clickable
 * zones to build later. Once the text is laid out, each gathered feature's apply adds a
 * transparent trigger or button over the matching words. The full parse stores the caller's list
 * in a field so the evaluator callback can append to it, so that list is only valid for the latest
 * call. The light scheme keeps the colouring but collects nothing.
 */
using UnityEngine;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;

public class RegexManager : MonoBehaviour
{
    private static RegexManager _instance;

    /// <summary>
    /// Built in Awake: a run of lowercase letters or digits, then a space, then anything up to the
    /// first '&gt;'. So "&lt;coded key&gt;" or "&lt;firstname &gt;" match, while a tag with no
    /// space after its name, such as "&lt;color=red&gt;", stays untouched.
    /// </summary>
    private string _tagPattern;
    private MatchEvaluator _evaluator;
    private MatchEvaluator _lightEvaluator;
    /// <summary>
    /// Holds the list passed to the latest full parse, so getTextAndFeatures appends straight into
    /// the caller's list.
    /// </summary>
    private List<SpecialMessageFeature> _featuresToAdd;
    
    public static RegexManager instance
    {
        // Uses the scene's instance, or creates one on a new GameObject; AddComponent runs Awake
        // at once, which registers it.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RegexManager>();

                if (_instance == null)
                    _instance = new GameObject("[REGEX_MANAGER]").AddComponent<RegexManager>();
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
            // A second manager removes its whole GameObject, and the return skips building the
            // evaluators.
            DestroyImmediate(gameObject);
            return;
        }

        // The delegates are built once and reused by every Regex.Replace call.
        _evaluator = new MatchEvaluator(getTextAndFeatures);
        _lightEvaluator = new MatchEvaluator(getText);
        _tagPattern = "<[a-z0-9]+" + Regex.Escape(" ") + "[^>]*>";
    }

    public string regularExpressionTreatment(string text)
    {
        // Replaces every matched tag through getText, so no features are collected and the
        // caller's list is left alone.
        text = Regex.Replace(text, _tagPattern, _lightEvaluator);
        return text;
    }
    public string regularExpressionTreatment(string text, ref List<SpecialMessageFeature> featuresToAdd)
    {
        // The list is cleared before it is stored, so after this call it holds only the features
        // found in this text.
        featuresToAdd.Clear();
        _featuresToAdd = featuresToAdd;
        // Regex.Replace does not rescan the strings the evaluator returns, so the color tags it
        // inserts are not parsed again.
        text = Regex.Replace(text, _tagPattern, _evaluator);

        // Each pass removes one space and searches again from the start; after both loops "« mot
        // »" becomes "«mot»".
        while (text.Contains("« ")) //\u00AB
        {
            text = text.Remove(text.IndexOf("« ") + 1, 1);
        }
        while (text.Contains(" »")) //\u00BB
        {
            text = text.Remove(text.IndexOf(" »"), 1);
        }

        return text;
    }

    #region FULL PARSER
    private string getTextAndFeatures(Match match)
    {
        // parts[0] is "<" plus the tag name; names not handled below, and "<name", return an empty
        // string.
        string[] parts = match.Value.Split(' ');

        switch (parts[0])
        {
            case "<name":
                break;
            case "<href":
                if (parts.Length < 3)
                    break;
                // For "<href Docs target>" the parts are "<href", "Docs" and "target>". The
                // parameters become { "target", "Docs" }: the target without its '>' first, then
                // the label that is shown and made clickable.
                _featuresToAdd.Add(new SpecialMessageFeature(SpecialMessageFeature.Features.HyperLink, new object[]{ parts[2].Substring(0,parts[2].Length-1), parts[1]}));
                return "<color=#6AD4FFFF>" + parts[1] + "</color>";
            case "<coded":
                string codedKey = parts[1];
                // The '>' is attached only when the key is the last word, as in "<coded key>".
                if (codedKey[codedKey.Length - 1] == '>')
                    codedKey = codedKey.Substring(0, codedKey.Length - 1);
                string code = CodedWordsManager.instance.getWordToDisplay(codedKey).ToUpper();
                return "<color=red>" + code + "</color>";
            case "<counter":
                string counterKey = parts[1];
                if (counterKey[counterKey.Length - 1] == '>')
                    counterKey = counterKey.Substring(0, counterKey.Length - 1);
                float counterValue;
                // The returned bool is ignored, and the out value is formatted with ToString,
                // which uses the current culture.
                CountersManager.instance.getCounterValue(counterKey, out counterValue);
                return counterValue.ToString();
            case "<random":
                // The choices sit between double quotes and are split on '|'. With "<random
                // "a|b|c">", Random.Range(0, 3) picks index 0, 1 or 2 with equal odds.
                string[] allTexts = match.Value.Split('"')[1].Split('|');
                int index = Random.Range(0, allTexts.Length);
                return allTexts[index];
            case "<player1":
                // The quoted text is kept only for the first player, and "<player2" keeps it only
                // for the other one; either way the other side gets an empty string.
                if (GameManager.instance.isFirstPlayer())
                    return match.Value.Split('"')[1];
                else
                    return string.Empty;
            case "<player2":
                if (!GameManager.instance.isFirstPlayer())
                    return match.Value.Split('"')[1];
                else
                    return string.Empty;
            case "<strong":
                string strongPart = parts[1];
                if (strongPart[strongPart.Length - 1] == '>')
                    strongPart = strongPart.Substring(0, strongPart.Length - 1);
                // For "<strong big_cat cat>" the shown text is "big cat" and actualPart is "cat".
                // Without a third word both are "big cat".
                strongPart = strongPart.Replace('_', ' ');
                
                string actualPart = strongPart;
                if (parts.Length > 2)
                {
                    actualPart = parts[2];
                    if (actualPart[actualPart.Length - 1] == '>')
                        actualPart = actualPart.Substring(0, actualPart.Length - 1);
                    actualPart = actualPart.Replace('_', ' ');
                }
                // The order { actualPart, shown text } is the one apply reads: [1] places the
                // button and [0] fills the input.
                _featuresToAdd.Add(new SpecialMessageFeature(SpecialMessageFeature.Features.Strong, new object[] { actualPart, strongPart }));
                return "<color=#C74B7C>" + strongPart + "</color>";
            case "<firstname":
                return PlayerName.instance.firstName;
            case "<lastname":
                return PlayerName.instance.lastName;
            case "<load":
                return loadFromFile(parts);
        }
        return string.Empty;
    }

    string loadFromFile(string[] parts)
    {
        // The tag has the form "<load path Kind:name>": parts[1] is a Resources path to an XML
        // file whose root "cases" holds one child per case.
        TextAsset file = (TextAsset)Resources.Load(parts[1]);
        XmlDocument xml = new XmlDocument();
        xml.LoadXml(file.text);
        XmlNode xmlCases = xml.SelectSingleNode("/cases");

        string parameter = parts[2];
		if (parameter[parameter.Length-1] == '>')
			parameter = parameter.Substring(0,parameter.Length-1);

        string[] kindAndNames = parameter.Split(':');
        // Names may be comma-separated, but only the first one is read.
        string[] varParts = kindAndNames[1].Split(',');

        switch (kindAndNames[0])
        {
            case "Counter":
                float val = -1;
                // When the counter is unknown, "date" falls back to the timeline percent and
                // "failures" to the failure count.
                if (!CountersManager.instance.getCounterValue(varParts[0], out val))
                {
                    switch (varParts[0])
                    {
                        case "date":
                            val = Timeline.instance.getPercent();
                            break;
                        case "failures":
                            val = (float)ContactLines.failures;
                            break;
                    }
                }
                // Cases are tried in document order and the first match wins. With val 5, a case
                // "sup 7" is skipped and then "betw 2 8" returns its text, because 5 > 2 and 5 <
                // 8. If no case matches, the result is an empty string.
                foreach (XmlNode fileNode in xmlCases)
                {
                    string paramString = fileNode.Attributes["param"].Value;
                    string[] paramParts = paramString.Split(' ');
                    // Invariant culture, so "2.5" parses the same on any system locale.
                    float paramFloat = float.Parse(paramParts[1], CultureInfo.InvariantCulture);
                    switch (paramParts[0])
                    {
                        case "eq":
                            if (val == paramFloat) return fileNode.InnerText;
                            break;
                        case "sup":
                            if (val > paramFloat) return fileNode.InnerText;
                            break;
                        case "inf":
                            if (val < paramFloat) return fileNode.InnerText;
                            break;
                        case "betw":
                            // Both bounds are exclusive, so a value equal to either bound fails
                            // this case.
                            if (val > paramFloat && val < float.Parse(paramParts[2], CultureInfo.InvariantCulture)) return fileNode.InnerText;
                            break;
                    }
                }
                break;
            case "Tag":
                // Each case's param is "true" or "false", tested against whether the player holds
                // the named tag.
                foreach (XmlNode fileNode in xmlCases)
                {
                    string paramString = fileNode.Attributes["param"].Value;
                    switch (paramString)
                    {
                        case "true":
                            if (RenviTecGameManager.instance.player.containsTag(varParts[0]))
                                return fileNode.InnerText;
                            break;
                        case "false":
                            if (!RenviTecGameManager.instance.player.containsTag(varParts[0]))
                                return fileNode.InnerText;
                            break;
                    }
                }
                break;
        }
        return string.Empty;
    }
    #endregion

    #region LIGHT SCHEME
    /// <summary>
    /// Same tag grammar as the full parser, but &lt;href, &lt;coded, &lt;counter and &lt;strong
    /// only produce colored or plain text. &lt;strong keeps its underscores and uses its own color.
    /// Every other tag becomes a single space.
    /// </summary>
    private string getText(Match match)
    {
        string[] parts = match.Value.Split(' ');

        switch (parts[0])
        {
            case "<name":
                break;
            case "<href":
                if (parts.Length < 3)
                    break;
                return "<color=#6AD4FFFF>" + parts[1] + "</color>";
            case "<coded":
                string codedKey = parts[1];
                if (codedKey[codedKey.Length - 1] == '>')
                    codedKey = codedKey.Substring(0, codedKey.Length - 1);
                string code = CodedWordsManager.instance.getWordToDisplay(codedKey).ToUpper();
                return "<color=red>" + code + "</color>";
            case "<counter":
                string counterKey = parts[1];
                if (counterKey[counterKey.Length - 1] == '>')
                    counterKey = counterKey.Substring(0, counterKey.Length - 1);
                float counterValue;
                CountersManager.instance.getCounterValue(counterKey, out counterValue);
                return counterValue.ToString();
            case "<strong":
                string strongPart = parts[1];
                if (strongPart[strongPart.Length - 1] == '>')
                    strongPart = strongPart.Substring(0, strongPart.Length - 1);
                return "<color=#FF4C4CFF>" + strongPart + "</color>";
        }
        return " ";
    }
    #endregion
}


/// <summary>
/// Represents a feature that can be added to default text.
/// </summary>
public class SpecialMessageFeature
{
    #region ENUM
    public enum Features
    {
        HyperLink,      //Opens an URL Link
        Coded,          //Translates a coded word on the screen
        Strong,         //Creates a button that fills the player input
    }
    #endregion

    public Features feature;
    /// <summary>
    /// HyperLink holds { url, label }, Strong holds { word put in the input, shown text }, and
    /// Coded reads [0] as the clickable text and [1] as the word for SetTrad.
    /// </summary>
    public object[] parameters;

    public SpecialMessageFeature(Features feature, object[] parameters)
    {
        this.feature = feature;
        this.parameters = parameters;
    }

    /// <summary>
    /// rT must hold an ExtendedText in its children whose laid-out text contains the interactable
    /// part, since the zone is sized from that text's bounds.
    /// </summary>
    public void apply(RectTransform rT)
    {
        switch (feature)
        {
            case Features.HyperLink:
                addTrigger(rT.GetComponentInChildren<ExtendedText>(), (string)parameters[1], UnityEngine.EventSystems.EventTriggerType.PointerClick).callback.AddListener((eventData) => { Application.OpenURL((string)parameters[0]); });
                break;
            case Features.Coded:
                addTrigger(rT.GetComponentInChildren<ExtendedText>(), (string)parameters[0], UnityEngine.EventSystems.EventTriggerType.PointerClick).callback.AddListener((eventData) => { CodedWordsManager.instance.SetTrad((string)parameters[1], -1); });
                break;
            case Features.Strong:
                // The PlayerInput is looked up on each click, and the word is also added to the
                // notebook as soon as the feature is applied.
                addButton(rT.GetComponentInChildren<ExtendedText>(), (string)parameters[1]).onClick.AddListener(() => { PlayerInput playerInput = Object.FindObjectOfType<PlayerInput>();playerInput.field.text = (string)parameters[0]; });
                Notebook.instance.addWord((string)parameters[0]);
                break;
        }
    }

    UnityEngine.EventSystems.EventTrigger.Entry addTrigger(ExtendedText textUI, string interactablePart, UnityEngine.EventSystems.EventTriggerType triggerType)
    {
        // Builds an invisible child zone over interactablePart and returns a fresh entry of the
        // given event type, so the caller adds the listener.
        RectTransform rT = new GameObject("trigger").AddComponent<RectTransform>();
        rT.SetParent(textUI.rectTransform);
        // Anchors and pivot at the top-left, so the bounds' x and y place the zone from the text's
        // top-left corner.
        rT.anchorMin = Vector2.up;
        rT.anchorMax = Vector2.up;
        rT.pivot = Vector2.up;
        rT.anchoredPosition3D = Vector3.zero;
        rT.localScale = Vector3.one;
        Rect bounds = textUI.getLocalBoundsOf(interactablePart, new Vector2(2, 2), true);
        rT.anchoredPosition = new Vector2(bounds.x, bounds.y);
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bounds.width);
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bounds.height);
        // A Graphic with alpha 0 gives the zone something to receive pointer raycasts while
        // drawing nothing visible.
        rT.gameObject.AddComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
        // ignoreParentGroups keeps parent CanvasGroup settings from applying to the zone.
        rT.gameObject.AddComponent<CanvasGroup>().ignoreParentGroups = true;

        //Trigger
        UnityEngine.EventSystems.EventTrigger eventTrigger = rT.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        UnityEngine.EventSystems.EventTrigger.Entry pointerEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
        pointerEntry.eventID = triggerType;
        eventTrigger.triggers.Add(pointerEntry);
        return pointerEntry;
    }

    UnityEngine.UI.Button addButton(ExtendedText textUI, string interactablePart)
    {
        // Same zone as addTrigger, but with a Button whose onClick the caller fills in.
        RectTransform rT = new GameObject("trigger").AddComponent<RectTransform>();
        rT.SetParent(textUI.rectTransform);
        rT.anchorMin = Vector2.up;
        rT.anchorMax = Vector2.up;
        rT.pivot = Vector2.up;
        rT.anchoredPosition3D = Vector3.zero;
        rT.localScale = Vector3.one;
        Rect bounds = textUI.getLocalBoundsOf(interactablePart, new Vector2(2, 2), true);
        rT.anchoredPosition = new Vector2(bounds.x, bounds.y);
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bounds.width);
        rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bounds.height);
        rT.gameObject.AddComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 1, 0);
        rT.gameObject.AddComponent<CanvasGroup>().ignoreParentGroups = true;

        //Trigger
        return rT.gameObject.AddComponent<UnityEngine.UI.Button>();
    }
}
