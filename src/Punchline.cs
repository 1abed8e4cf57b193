/*
 * Builds one line of dialogue from an XML node and plays it. The constructor reads the current
 * language's text, the tags, counters, child indexes and effects. Each effect name is looked up by
 * reflection as a public method of this class, and its string parameters are converted to that
 * method's types. read sends the text to a chat thread or the choice feed and runs the plain
 * effects at once, while the visual and message effects wait until the message is shown. The
 * effects are static methods that act on shared managers and on static fields that read sets for
 * the line being played.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class Punchline
{
	/// <summary>
	/// The line last passed to read; OnlyOneTime and effectID act on it.
	/// </summary>
	private static Punchline _currentPunchline;
	/// <summary>
	/// Set by read(): a line read with no chat thread goes to the choice feed, and so do the
	/// messages and pictures its effects add.
	/// </summary>
	private static bool _inFeed;
	/// <summary>
	/// Index of the effect being played, in _methods and _parameters.
	/// </summary>
	private static int _effectIndex;
	private string _text;
	private string[] _tags;
	private Counter[] _counters;
	private bool _wasUsed;
	/// <summary>
	/// Indexes of the lines that may follow, gathered from a children node and from ReturnTo
	/// effects.
	/// </summary>
	private int[] _children;
	private bool _isNeutral;
	private PlayerToAffect _playerToAffect;
	private PriorityLevel _priorityLevel;
	private string _speakTo;
	/// <summary>
	/// _methods and _parameters share indexes. A _methods slot stays null when its effect has no
	/// matching method or a parameter fails to convert, and _parameters then holds null at the same
	/// place.
	/// </summary>
	private MethodInfo[] _methods;
	private List<object[]> _parameters;
	/// <summary>
	/// Names of the effects held back until the message is shown; filled once, by the first
	/// constructor call.
	/// </summary>
	private static string[] _methodsToDelay;
	private string _tilesType = "Test";
	/// <summary>
	/// Shared by all lines and cleared when a line is read. getDelayerMode reads the line's last
	/// such effect, so a background swap can change the wait.
	/// </summary>
	private static string _lastEffect = string.Empty;

	public Punchline(XmlNode node)
	{
		setMethodsToDelayArray();
		int index = 0;
		foreach (XmlNode child in node)
		{
			switch (child.Name)
			{
				case "text":
					// The text node has one child per language, picked by the numeric value of the
					// current language.
					_text = child.ChildNodes[(int)LanguageManager.instance.lang].InnerText.Trim();
					break;
				case "tags":
					_tags = new string[child.ChildNodes.Count];
					index = 0;
					foreach (XmlNode tag in child)
					{
						_tags[index] = tag.InnerText.Trim();
						index++;
					}
					break;
				case "counters":
					_counters = new Counter[child.ChildNodes.Count];
					index = 0;
					foreach (XmlNode counter in child)
					{
						addCounter(counter, index);
						index++;
					}
					break;
				case "effects":
					// ReturnTo effects are counted first, so the arrays hold only the other
					// effects. With five effects of which two are ReturnTo, _methods gets three
					// slots.
					int returnToCount = 0;
					for (int i = 0; i < child.ChildNodes.Count; i++)
					{
						if (child.ChildNodes[i]["name"].InnerText == "ReturnTo")
						{
							returnToCount++;
						}
					}
					_methods = new MethodInfo[child.ChildNodes.Count - returnToCount];
					_parameters = new List<object[]>(child.ChildNodes.Count - returnToCount);
					index = 0;
					foreach (XmlNode effect in child)
					{
						if (effect["name"].InnerText == "ReturnTo")
						{
							// Appends to _children, so a "children" node must come before
							// "effects" in the XML. Without one, the line has only these.
							returnToTreatment(effect);
						}
						else
						{
							addEffect(effect, index);
							index++;
						}
					}
					break;
				case "neutral":
					_isNeutral = bool.Parse(child.InnerText);
					break;
				case "tilesType":
					_tilesType = child.InnerText;
					break;
				case "linkedPlayer":
					// Enum.Parse throws when the text names no member of the enum.
					_playerToAffect = (PlayerToAffect)System.Enum.Parse(typeof(PlayerToAffect), child.InnerText);
					break;
				case "children":
					_children = new int[child.ChildNodes.Count];
					index = 0;
					foreach (XmlNode childIndex in child)
					{
						_children[index] = int.Parse(childIndex.InnerText);
						index++;
					}
					break;
				case "priorityLevel":
					_priorityLevel = (PriorityLevel)System.Enum.Parse(typeof(PriorityLevel), child.InnerText);
					break;
				case "adressTo":
					_speakTo = child.InnerText.Trim();
					break;
			}
		}
	}

	public string text
	{
		get { return _text; }
	}

	public string[] tags
	{
		get { return _tags; }
	}

	public Counter[] counters
	{
		get { return _counters; }
	}

	public bool wasUsed
	{
		get { return _wasUsed; }
		set { _wasUsed = value; }
	}

	public int[] children
	{
		get { return _children; }
	}

	public bool isNeutral
	{
		get { return _isNeutral; }
	}

	public PlayerToAffect playerToAffect
	{
		get { return _playerToAffect; }
	}

	public PriorityLevel priorityLevel
	{
		get { return _priorityLevel; }
	}

	public string speakTo
	{
		get { return _speakTo; }
	}

	private void setMethodsToDelayArray()
	{
		if (_methodsToDelay == null)
		{
			_methodsToDelay = new string[] { "LaunchKinematic", "FadeInOut", "SwapBackground", "SwapCharacter", "AddPicture", "LaunchSound", "AddNotification", "AddContact", "ContactMessage" };
		}
	}

	/// <summary>
	/// Converts one string to the parameter's type. Floats use the invariant culture, ints use
	/// default parsing and strings pass through unchanged. Any other parameter type, or text that
	/// does not parse, gives false and a null parameter. For example, "0.5" becomes 0.5f for a
	/// float parameter whatever the device's decimal separator.
	/// </summary>
	private bool isParameterValid(string parameterToTest, ParameterInfo info, out object parameter)
	{
		switch (info.ParameterType.ToString())
		{
			case "System.Single":
				float floatValue;
				if (!float.TryParse(parameterToTest, CultureInfo.InvariantCulture, out floatValue))
				{
					parameter = null;
					return false;
				}
				parameter = floatValue;
				break;
			case "System.Int32":
				int intValue;
				if (!int.TryParse(parameterToTest, out intValue))
				{
					parameter = null;
					return false;
				}
				parameter = intValue;
				break;
			case "System.Boolean":
				bool boolValue;
				if (!bool.TryParse(parameterToTest, out boolValue))
				{
					parameter = null;
					return false;
				}
				parameter = boolValue;
				break;
			case "System.String":
				parameter = parameterToTest;
				break;
			default:
				parameter = null;
				return false;
		}
		return true;
	}

	private void addCounter(XmlNode counter, int index)
	{
		_counters[index] = new Counter();
		// A counter without a name keeps its place in the array with default fields.
		if (counter["name"] == null)
		{
			Debug.LogError("Counter need to have a name. Punchline : " + text);
			return;
		}
		_counters[index].name = counter["name"].InnerText;
		_counters[index].symbol = counter["symbol"].InnerText;
		_counters[index].value = int.Parse(counter["value"].InnerText);
	}

	private void returnToTreatment(XmlNode returnTo)
	{
		// The last child holds the parameters, and each non-empty one is a newline-separated list
		// of indexes added after the current _children. The first empty parameter ends the scan.
		// For example, children {3} and a parameter "5\n7" give {3, 5, 7}.
		XmlNode parametersNode = returnTo.LastChild;
		foreach (XmlNode parameter in parametersNode)
		{
			if (string.IsNullOrEmpty(parameter.InnerText))
			{
				break;
			}
			string[] lines = parameter.InnerText.Split(new char[] { '\n' });
			int[] oldChildren = _children ?? new int[0];
			_children = new int[oldChildren.Length + lines.Length];
			for (int i = 0; i < oldChildren.Length + lines.Length; i++)
			{
				if (i < oldChildren.Length)
				{
					_children[i] = oldChildren[i];
				}
				else
				{
					_children[i] = int.Parse(lines[i - oldChildren.Length]);
				}
			}
		}
	}

	private void addEffect(XmlNode effect, int index)
	{
		// An effect node holds its name as first child and its parameters as last child.
		string effectName = effect.FirstChild.InnerText;
		XmlNode parametersNode = effect.LastChild;
		string[] parameters = new string[parametersNode.ChildNodes.Count];
		int languagesCount = System.Enum.GetNames(typeof(Language)).Length;
		int currentLanguage = (int)LanguageManager.instance.lang;
		int position = 0;
		foreach (XmlNode parameter in parametersNode)
		{
			switch (effectName)
			{
				// AddNeutralMessage begins with one text per language. Only the current language's
				// text is kept, in slot 0, and the later parameters move down. With three
				// languages and language 1, positions 0 to 4 go to slots none, 0, none, 1, 2.
				// Slots 3 and 4 stay null and are never read, since only as many entries as the
				// method has parameters are converted.
				case "AddNeutralMessage":
					if (position < languagesCount)
					{
						if (position == currentLanguage)
						{
							parameters[0] = parameter.InnerText;
						}
					}
					else
					{
						parameters[position - languagesCount + 1] = parameter.InnerText;
					}
					break;
				default:
					parameters[position] = parameter.InnerText;
					break;
			}
			position++;
		}
		if (effectName == "ActivateRandomTags")
		{
			// The random draw is made once, at load, and stored in the last parameter, which
			// ActivateRandomTags receives as randomValue.
			parameters[parameters.Length - 1] = Random.value.ToString(CultureInfo.InvariantCulture);
		}
		if (effectName == "ActivatePoolTags")
		{
			// One index from 0 up to the pool size, exclusive, is drawn per pool entry and stored
			// as comma-separated text in the last parameter. For a three-tag pool it may be
			// "2,0,2".
			string[] pool = parameters[0].Split(new char[] { '\n' });
			string randoms = string.Empty;
			for (int i = 0; i < pool.Length; i++)
			{
				randoms += Random.Range(0, pool.Length);
				if (i < pool.Length - 1)
				{
					randoms += ",";
				}
			}
			parameters[parameters.Length - 1] = randoms;
		}
		effectChecker(effectName, parameters, index);
	}

	private void effectChecker(string effectName, string[] parametersString, int index)
	{
		// GetMethod finds only public methods, so an effect name must match a public method here
		// exactly. Private helpers such as effectID are not found.
		MethodInfo method = typeof(Punchline).GetMethod(effectName);
		if (method == null)
		{
			_parameters.Add(null);
			return;
		}
		ParameterInfo[] infos = method.GetParameters();
		object[] parameters = new object[infos.Length];
		bool valid = true;
		for (int i = 0; i < infos.Length; i++)
		{
			// Every parameter is converted even after one fails. parametersString needs at least
			// as many entries as the method has parameters.
			if (!isParameterValid(parametersString[i].Trim(), infos[i], out parameters[i]))
			{
				valid = false;
			}
		}
		if (!valid)
		{
			_parameters.Add(null);
			return;
		}
		// _parameters grows by one entry on every path, which keeps it aligned with the index used
		// for _methods.
		_methods[index] = method;
		_parameters.Add(parameters);
	}

	public bool isTagged(string tag)
	{
		for (int i = 0; i < tags.Length; i++)
		{
			if (tags[i] == tag)
			{
				return true;
			}
		}
		return false;
	}

	public bool isEmpty()
	{
		// Only a neutral line with no text counts as empty.
		return _isNeutral && string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Compares the levels' underlying values; a line never outranks itself, and equal levels give
	/// false.
	/// </summary>
	public bool hasPriorityOver(Punchline other)
	{
		if (other == this)
		{
			return false;
		}
		return _priorityLevel > other.priorityLevel;
	}

	/// <summary>
	/// Chooses how the game waits after this line. Time is returned for a non-neutral line on this
	/// player's turn, an empty line, an empty feed, or when there is no last message. After a
	/// background swap, the wait is delayBetweenActions only if the setting asks for it. Time is
	/// also returned when player text is hidden and the last line was the player's. Otherwise a
	/// neutral or picture message waits for input, and anything else waits delayBetweenActions.
	/// </summary>
	public Delayer.Mode getDelayerMode(out float delay)
	{
		// Every return that does not set delay leaves it at 0.
		delay = 0f;
		if (!_isNeutral && GameManager.instance.isThisPlayerTurn())
		{
			return Delayer.Mode.Time;
		}
		if (isEmpty())
		{
			return Delayer.Mode.Time;
		}
		if (TextUpdater.instance.isEmpty())
		{
			return Delayer.Mode.Time;
		}
		if (FlowMessage.lastMessage == null)
		{
			return Delayer.Mode.Time;
		}
		if (_lastEffect == "SwapBackground")
		{
			if (ValuesManager.instance.settings.delayAfterBackgroundTransition)
			{
				delay = ValuesManager.instance.settings.delayBetweenActions;
			}
			return Delayer.Mode.Time;
		}
		if (!ValuesManager.instance.settings.showPlayerText && TextUpdater.instance.lastWasPlayerPunchline)
		{
			return Delayer.Mode.Time;
		}
		if (FlowMessage.lastMessage.isNeutralMessage())
		{
			return Delayer.Mode.Input;
		}
		if (FlowMessage.lastMessage.isPicture())
		{
			return Delayer.Mode.Input;
		}
		delay = ValuesManager.instance.settings.delayBetweenActions;
		return Delayer.Mode.Time;
	}

	public string getTextFromNeutralMessage(int index)
	{
		// index is the effect's position in _parameters; for AddNeutralMessage, entry 0 is the
		// current language's text.
		return _parameters[index][0].ToString();
	}

	public void getSpriteFromAddPictureEffect(int index, out string sprite, out float ratio)
	{
		sprite = _parameters[index][0].ToString();
		ratio = float.Parse(_parameters[index][1].ToString(), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Reads the line into a chat thread, or into the choice feed (TextUpdater) when area is null.
	/// </summary>
	public void read(MessagesArea area)
	{
		_currentPunchline = this;
		_inFeed = area == null;
		_lastEffect = string.Empty;
		if (!_isNeutral)
		{
			// Delayed tags are updated only for non-neutral lines.
			TagsDelayer.instance.update();
		}
		createMessage(area);
		// Plain effects run after the message is queued and before any delayed effect.
		playClassicEffects();
		// Delayed effects normally run from the message-shown callback. With no text, that
		// callback cannot be relied on, and the feed has none, so they are played right away.
		if (string.IsNullOrEmpty(text) || _inFeed)
		{
			playDelayedEffects();
		}
	}

	private void createMessage(MessagesArea area)
	{
		// The feed keeps the line's ID, from which a hidden chunk rebuilds the message.
		if (_inFeed)
		{
			TextUpdater.instance.addNewMessage(text, _tilesType, true, _isNeutral, SearchEngine.instance.getFeedID(this));
			return;
		}
		RenviTecTextUpdater.instance.addMessage(area, text, _tilesType, RenviTecTextUpdater.From.PNJ, new System.Action(playDelayedEffects));
	}

	private void playClassicEffects()
	{
		if (_methods == null)
		{
			return;
		}
		for (int i = 0; i < _methods.Length; i++)
		{
			if (_methods[i] == null)
			{
				continue;
			}
			if (!mustBeDelayed(_methods[i].Name))
			{
				// _effectIndex is set before each call, so an effect that adds to the feed gets an
				// id with its own index.
				_effectIndex = i;
				_methods[i].Invoke(null, _parameters[i]);
			}
		}
	}

	private void playDelayedEffects()
	{
		if (_methods == null)
		{
			return;
		}
		for (int i = 0; i < _methods.Length; i++)
		{
			if (_methods[i] == null)
			{
				continue;
			}
			if (mustBeDelayed(_methods[i].Name))
			{
				_effectIndex = i;
				_methods[i].Invoke(null, _parameters[i]);
			}
		}
	}

	public void playOnlySearchEngineRelativeEffects()
	{
		if (_methods == null)
		{
			return;
		}
		// Matches any effect whose name contains "tag" or "counter", ignoring case, such as
		// ActivateTags, BanTags or SetCounter. _effectIndex is not updated here.
		string pattern = "tag|counter";
		for (int i = 0; i < _methods.Length; i++)
		{
			if (_methods[i] == null || !Regex.IsMatch(_methods[i].Name, pattern, RegexOptions.IgnoreCase))
			{
				continue;
			}
			_methods[i].Invoke(null, _parameters[i]);
		}
	}

	private bool mustBeDelayed(string methodName)
	{
		for (int i = 0; i < _methodsToDelay.Length; i++)
		{
			if (_methodsToDelay[i] == methodName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// DontSwitchPlayers does nothing when played; this method checks only whether the line has it.
	/// </summary>
	public bool hasDontSwitchPlayersEffect()
	{
		if (_methods == null)
		{
			return false;
		}
		for (int i = 0; i < _methods.Length; i++)
		{
			if (_methods[i] != null && _methods[i].Name == "DontSwitchPlayers")
			{
				return true;
			}
		}
		return false;
	}

	public static void ActivateTags(string tagsToActivate, string playerToAffect)
	{
		// Each newline-separated tag is trimmed and added, so addTag's checks drop empty,
		// duplicate and banned tags.
		string[] tagsList = tagsToActivate.Split(new char[] { '\n' });
		for (int i = 0; i < tagsList.Length; i++)
		{
			RenviTecGameManager.instance.player.addTag(tagsList[i].Trim());
		}
	}

	public static void DeactivateTags(string tagsToDeactivate, string playerToAffect)
	{
		string[] tagsList = tagsToDeactivate.Split(new char[] { '\n' });
		for (int i = 0; i < tagsList.Length; i++)
		{
			RenviTecGameManager.instance.player.removeTag(tagsList[i].Trim());
		}
	}

	public static void ActivateRandomTags(string tagsToActivate, string tagsToDeactivate, float percent, string playerToAffect, float randomValue)
	{
		// The effect applies only when the draw made at load is at most percent, so percent is a
		// fraction. With percent 0.3, a draw of 0.25 applies the tags and 0.4 does nothing.
		if (randomValue > percent)
		{
			return;
		}
		string[] toActivate = tagsToActivate.Split(new char[] { '\n' });
		string[] toDeactivate = tagsToDeactivate.Split(new char[] { '\n' });
		for (int i = 0; i < toActivate.Length; i++)
		{
			if (string.IsNullOrEmpty(toActivate[i].Trim()))
			{
				continue;
			}
			RenviTecGameManager.instance.player.addTag(toActivate[i].Trim());
		}
		for (int i = 0; i < toDeactivate.Length; i++)
		{
			if (string.IsNullOrEmpty(toDeactivate[i].Trim()))
			{
				continue;
			}
			RenviTecGameManager.instance.player.removeTag(toDeactivate[i].Trim());
		}
	}

	public static void ActivatePoolTags(string pool, int number, string playerToAffect, string randoms)
	{
		string[] poolTags = pool.Split(new char[] { '\n' });
		string[] randomIndexes = randoms.Split(new char[] { ',' });
		// Swaps each position with its drawn index, then adds the first number tags, so number
		// must not exceed the pool size. For pool a, b, c and "2,0,2", step 0 gives c, b, a, step
		// 1 gives b, c, a, and step 2 swaps a with itself. With number 2, b and c are added.
		for (int i = 0; i < poolTags.Length; i++)
		{
			int swapIndex = int.Parse(randomIndexes[i]);
			string temp = poolTags[i];
			poolTags[i] = poolTags[swapIndex];
			poolTags[swapIndex] = temp;
		}
		for (int i = 0; i < number; i++)
		{
			RenviTecGameManager.instance.player.addTag(poolTags[i].Trim());
		}
	}

	public static void ActivateDelayedTags(string tagsToActivate, string tagsToDeactivate, int turns, string playerToAffect)
	{
		// Nothing is scheduled while a simulation runs.
		if (Simulation.instance.on)
		{
			return;
		}
		TagsDelayer.instance.activateDelayedTags(tagsToActivate, tagsToDeactivate, turns, playerToAffect);
	}

	public static void BanTags(string tagsToBan)
	{
		DeactivateTags(tagsToBan, PlayerToAffect.Both.ToString());
		string[] tagsList = tagsToBan.Split(new char[] { '\n' });
		for (int i = 0; i < tagsList.Length; i++)
		{
			ContactLines.addBanTag(tagsList[i].Trim());
		}
	}

	public static void CreateCounter(string name, string startValue, string behavior, int min, int max)
	{
		// Only the first character of behavior is passed on.
		CountersManager.instance.addCounter(name, startValue, behavior[0], min, max);
	}

	public static void SetCounter(string name, string valueToAdd, string operatorToUse)
	{
		// Only the first character of operatorToUse is passed on.
		CountersManager.instance.updateCounter(name, valueToAdd, operatorToUse[0]);
	}

	public static void DestroyAllTemporaryObjects()
	{
		RenviTecGameManager.instance.player.removeAllTemporaryTags();
		CountersManager.instance.destroyAllTemporaryCounters();
		System.GC.Collect();
	}

	public static void AddNeutralMessage(string text, string tilesType, string playerToAffect)
	{
		if (!AffectThisPlayer(playerToAffect))
		{
			return;
		}
		if (_inFeed)
		{
			TextUpdater.instance.addNewMessage(text, tilesType, false, true, effectID());
		}
		else
		{
			RenviTecTextUpdater.instance.addMessage(text, tilesType, RenviTecTextUpdater.From.PNJ, null);
		}
		_lastEffect = "AddNeutralMessage";
	}

	public static void SwapBackground(string newBackground)
	{
		EventsManager.instance.changeBackground(newBackground);
		_lastEffect = "SwapBackground";
	}

	public static void SwapCharacter(string newCharacter)
	{
		EventsManager.instance.changeCharacter(newCharacter);
	}

	public static void LaunchKinematic(string kinematic, string playerToAffect)
	{
		// This effect and the fade, sound and achievement effects are skipped while ValuesManager
		// is retrieving.
		if (ValuesManager.instance.retrieving)
		{
			return;
		}
		if (!AffectThisPlayer(playerToAffect))
		{
			return;
		}
		EventsManager.instance.launchKinematic(kinematic);
		_lastEffect = "LaunchKinematic";
	}

	public static void FadeInOut(float duration, string color)
	{
		if (ValuesManager.instance.retrieving)
		{
			return;
		}
		// The Delayer stays paused until the fade's completion callback restarts it.
		Delayer.instance.pause(true);
		string[] channels = color.Split(new char[] { ',' });
		// The rate is 1 over half the duration, so a duration of 2 gives 1. color holds four
		// comma-separated channels r, g, b, a in invariant culture, such as "0,0,0,1" for opaque
		// black.
		PlaneFader.instance.fadeInOut(1f / (duration * 0.5f), new Color(float.Parse(channels[0], CultureInfo.InvariantCulture), float.Parse(channels[1], CultureInfo.InvariantCulture), float.Parse(channels[2], CultureInfo.InvariantCulture), float.Parse(channels[3], CultureInfo.InvariantCulture)), new System.Action(Delayer.instance.restart), false);
	}

	/// <summary>
	/// Adds Pictures/pictureName to the feed, ratio times its width.
	/// </summary>
	public static void AddPicture(string pictureName, float ratio, string playerToAffect)
	{
		if (!AffectThisPlayer(playerToAffect))
		{
			return;
		}
		TextUpdater.instance.addNewPicture(Resources.Load<Sprite>("Pictures/" + pictureName), ratio, effectID());
	}

	public static void LaunchSound(string soundName, float volume, string playerToAffect)
	{
		if (ValuesManager.instance.retrieving)
		{
			return;
		}
		if (!AffectThisPlayer(playerToAffect))
		{
			return;
		}
		SoundsManager.instance.playClip(soundName, volume, false, true);
	}

	public static void TradCodedWord(string codedWord, int trad)
	{
		CodedWordsManager.instance.SetTrad(codedWord, trad);
	}

	public static void SetSentencesNumber(int value)
	{
		ValuesManager.instance.settings.sentencesNumber = value;
	}

	public static void Math(string function, string input, string output)
	{
		switch (function)
		{
			case "CartesianToPolar":
				// input and output each name two counters, one per line: x and y come in, and
				// radius and angle go out. Function names other than CartesianToPolar do nothing.
				string[] inputs = input.Split(new char[] { '\n' });
				string[] outputs = output.Split(new char[] { '\n' });
				float x, y;
				float angle = 0f;
				CountersManager.instance.getCounterValue(inputs[0], out x);
				CountersManager.instance.getCounterValue(inputs[1], out y);
				float radius = Mathf.Sqrt(x * x + y * y);
				// Atan2 gives degrees in (-180, 180]. For example, x = 0 and y = 1 gives r = 1 and
				// angle 90, and x = -1 and y = 0 gives 180. At the origin the angle stays 0.
				if (radius != 0f)
				{
					angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
				}
				CountersManager.instance.setCounter(outputs[0], radius);
				CountersManager.instance.setCounter(outputs[1], angle);
				break;
		}
	}

	public static void Checkpoint(string checkpointName)
	{
		// Also during retrieval: the replayed lines rebuild the game's state, and its checkpoints
		// with it.
		PlayerData.instance.createCheckpointAtTheEndOfTurn(checkpointName);
	}

	public static void LoadCheckpoint(string checkpointName)
	{
		PlayerData.instance.checkpointToLoad = checkpointName;
	}

	/// <summary>
	/// It is never played from a loaded line: the constructor turns ReturnTo into children and
	/// leaves it out of _methods.
	/// </summary>
	public static void ReturnTo(string children)
	{
	}

	public static void CompleteAchievement(string name)
	{
		if (ValuesManager.instance.retrieving)
		{
			return;
		}
		SuccessManager.instance.completeSucces(name);
	}

	public static void GoTo(string fileName)
	{
		GameManager.instance.goTo(fileName);
	}

	public static void LaunchEnd()
	{
		EventsManager.instance.launchEnd();
	}

	public static void DontSwitchPlayers()
	{
	}

	public static void OnlyOneTime()
	{
		// Marks the line being read, through the _currentPunchline that read sets.
		_currentPunchline.wasUsed = true;
	}

	public static void AddNotification(string title, string text, string icon, string color)
	{
		// color uses the same four-channel r, g, b, a format as FadeInOut.
		string[] channels = color.Split(new char[] { ',' });
		NotificationsManager.instance.addNotif(new Notif(title, text, Resources.Load<Sprite>("Icons/" + icon), new Color(float.Parse(channels[0], CultureInfo.InvariantCulture), float.Parse(channels[1], CultureInfo.InvariantCulture), float.Parse(channels[2], CultureInfo.InvariantCulture), float.Parse(channels[3], CultureInfo.InvariantCulture))));
	}

	public static void AddContact(string name)
	{
		ContactsManager.instance.unhideContact(name);
	}

	public static void ContactMessage(string name, string text)
	{
		// The message goes to the named contact's own messages area, whatever thread the line was
		// read in.
		RenviTecTextUpdater.instance.addMessage(ContactsManager.instance.getContact(name).messagesArea, text, "Contact", RenviTecTextUpdater.From.PNJ, null);
	}

	/// <summary>
	/// "ID-INDEX" of the effect being played, ID the feed's id of its line: the feed keeps what an
	/// effect adds by this id, which getTextFromNeutralMessage and getSpriteFromAddPictureEffect read back.
	/// </summary>
	private static string effectID()
	{
		return SearchEngine.instance.getFeedID(_currentPunchline) + "-" + _effectIndex;
	}

	/// <summary>
	/// Player01 limits an effect to the first player and Player02 to the other one; any other
	/// value, such as Both, lets it apply.
	/// </summary>
	private static bool AffectThisPlayer(string playerToAffect)
	{
		if (playerToAffect == PlayerToAffect.Player01.ToString())
		{
			return GameManager.instance.isFirstPlayer();
		}
		if (playerToAffect == PlayerToAffect.Player02.ToString())
		{
			return !GameManager.instance.isFirstPlayer();
		}
		return true;
	}
}
