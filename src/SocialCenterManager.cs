/*
 * Abstract base that reports completed successes as platform achievements through Unity's Social
 * API. Awake maps each achievement name in the achievements XML to the id under the element named
 * by platform, and Start subscribes onCompleteSuccess to SuccessManager. Reporting waits for an
 * authenticated user and for the online achievement list loaded after authentication. Ids already
 * at 100 percent online are skipped, and a name is dropped from the map once its report succeeds,
 * so it is not sent again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

using System;

using System.Collections.Generic;

using System.Xml;

public abstract class SocialCenterManager : MonoBehaviour
{
	/// <summary>
	/// Names the child element read for each achievement in Awake, so a subclass must set it before
	/// the base Awake runs.
	/// </summary>
	protected string platform;

	protected Dictionary<string, string> _achievements;
	protected IAchievement[] _onlineAchievements;
	
	protected bool _connected;

	protected virtual void Awake()
	{
		TextAsset asset = (TextAsset) Resources.Load(@"Data/achievements");
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		
		XmlNode nodes = 
			doc.DocumentElement.SelectSingleNode("/achievements");
		
		_achievements = new Dictionary<string, string>();

		foreach(XmlNode node in nodes)
		{
			_achievements.Add(node["name"].InnerText, node[platform].InnerText);
		}
	}

	protected virtual void Start()
	{
		SuccessManager.instance.completeSuccessEvent += onCompleteSuccess;
	}

	public void launch()
	{
	}

	public virtual void authenticate()
	{
		authenticate(null);
	}
	public virtual void authenticate(Action<bool> callback)
	{
		// If the user is already authenticated, this returns at once without calling callback.
		if(Social.localUser.authenticated)
		{
			return ;
		}

		Social.localUser.Authenticate((bool result) =>
		{
			if(result)
			{
				// _connected turns true only when this load answers, which can be after callback
				// has run.
				Social.LoadAchievements((IAchievement[] achievements) =>
				{
					_onlineAchievements = achievements;
					_connected = true;
				});
			}

			if(callback != null)
				callback(result);
		});
	}

	public virtual void showAchievements()
	{
		if(Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			authenticate((bool result) =>
			{
				if(result)
				{
					Social.ShowAchievementsUI();
				}
			});
		}
	}

	protected virtual void onCompleteSuccess(string name)
	{
		if(!Social.localUser.authenticated)
		{
			return ;
		}

		if(!_connected)
		{
			return ;
		}

		if(_onlineAchievements == null)
		{
			return ;
		}

		if(!_achievements.ContainsKey(name))
			return ;

		// False when the matching online achievement already reads 100 percent; then nothing is
		// reported.
		bool shouldReport = true;

		for (int i = 0; i < _onlineAchievements.Length; i++) 
		{
			if(_onlineAchievements[i].id == _achievements[name])
			{
				if(_onlineAchievements[i].percentCompleted == 100f)
				{
					shouldReport = false;
					break ;
				}
			}
		}

		if(!shouldReport)
			return ;

		Social.ReportProgress(_achievements[name], 100f, (bool result) =>
		{
			Debug.Log(result + " for " + _achievements[name]);

			if(result)
			{
				_achievements.Remove(name);
			}
		});
	}
}
