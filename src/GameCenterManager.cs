/*
 * Keeps a single persistent manager for the iOS social platform. The instance getter finds the
 * manager in the scene or creates it, and Awake destroys any later copy. Awake then sets the
 * platform name, the frame rate and the achievement banner before the base setup, and finally
 * authenticates. A completed achievement is passed on only when the user is signed in and
 * connected, the online achievements are loaded, the name is known, and no loaded entry has its
 * id.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class GameCenterManager : SocialCenterManager
{
	private static GameCenterManager _instance;

	public static GameCenterManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameCenterManager>();
				if (_instance == null)
				{
					_instance = new GameObject("[GAME_CENTER]").AddComponent<GameCenterManager>();
				}
			}
			return _instance;
		}
	}

	protected override void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			// A second copy removes its whole GameObject and returns, so only the first copy runs
			// base.Awake and authenticate.
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		platform = "ios";
		Application.targetFrameRate = 60;
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		base.Awake();
		authenticate();
	}

	protected override void onCompleteSuccess(string name)
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}
		if (!_connected)
		{
			return;
		}
		if (_onlineAchievements == null)
		{
			return;
		}
		if (!_achievements.ContainsKey(name))
		{
			return;
		}
		bool notYetOnline = true;
		for (int i = 0; i < _onlineAchievements.Length; i++)
		{
			if (_onlineAchievements[i].id == _achievements[name])
			{
				notYetOnline = false;
				break;
			}
		}
		if (!notYetOnline)
		{
			return;
		}
		// Only an achievement with no loaded entry of its id is handed on to be reported.
		base.onCompleteSuccess(name);
	}
}
