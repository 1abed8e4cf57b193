/*
 * Holds a player's active tags as a list of strings. addTag trims the tag and skips empty,
 * duplicate and banned tags. containsTag takes a leading '!' to test for absence. returnTags and
 * setTags convert the list to and from comma-separated text. Tags whose first two characters are
 * "t_" count as temporary and are removed together.
 */
using System.Collections.Generic;

public class PlayerInfo
{
	private List<string> _activeTags;

	public PlayerInfo()
	{
		_activeTags = new List<string>();
	}

	public List<string> tags
	{
		get { return _activeTags; }
	}

	public void addTag(string tag)
	{
		tag = tag.Trim();
		if (string.IsNullOrEmpty(tag))
		{
			return;
		}
		if (!containsTag(tag) && !SearchEngine.instance.banTags.Contains(tag))
		{
			_activeTags.Add(tag);
		}
	}

	public void copyTagsFrom(List<string> tagsToAdd)
	{
		// The list becomes a copy, so later changes to tagsToAdd do not reach it.
		_activeTags = new List<string>(tagsToAdd);
	}

	public void removeTag(string tag)
	{
		tag = tag.Trim();
		if (string.IsNullOrEmpty(tag))
		{
			return;
		}
		// Only the last matching entry is removed.
		for (int i = _activeTags.Count - 1; i >= 0; i--)
		{
			if (_activeTags[i] == tag)
			{
				_activeTags.RemoveAt(i);
				return;
			}
		}
	}

	public bool containsTag(string tagName)
	{
		if (string.IsNullOrEmpty(tagName))
		{
			return false;
		}
		// For example, "!a" gives true when "a" is not active and false when it is.
		bool negated = tagName[0] == '!';
		if (negated)
		{
			tagName = tagName.Substring(1);
		}
		foreach (string tag in _activeTags)
		{
			if (tag == tagName)
			{
				if (negated)
				{
					return false;
				}
				return true;
			}
		}
		if (negated)
		{
			return true;
		}
		return false;
	}

	public string returnTags()
	{
		string result = string.Empty;
		for (int i = 0; i < tags.Count; i++)
		{
			result += tags[i];
			if (i < tags.Count - 1)
			{
				result += ",";
			}
		}
		return result;
	}

	public void setTags(string s)
	{
		// Unlike addTag, entries are not trimmed or checked for duplicates or bans, and an empty
		// string yields one empty tag.
		tags.Clear();
		string[] tagsList = s.Split(new char[] { ',' });
		for (int i = 0; i < tagsList.Length; i++)
		{
			tags.Add(tagsList[i]);
		}
	}

	public void clearTags()
	{
		_activeTags.Clear();
	}

	public void removeAllTemporaryTags()
	{
		for (int i = _activeTags.Count - 1; i >= 0; i--)
		{
			if (_activeTags[i].Length < 2)
			{
				continue;
			}
			if (_activeTags[i][1] != '_')
			{
				continue;
			}
			if (_activeTags[i][0] != 't')
			{
				continue;
			}
			_activeTags.RemoveAt(i);
		}
	}
}
