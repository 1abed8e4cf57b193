/*
 * Keeps a single persistent manager for the Android social platform, with the same find-or-create
 * and duplicate handling as the iOS manager. It also remembers across launches whether the
 * connection is on. Awake loads that flag from social.dat in the persistent data folder and
 * authenticates only when it is set. isConnected saves each new value at once.
 */
using UnityEngine;

public class GooglePlayManager : SocialCenterManager
{
	private static GooglePlayManager _instance;
	private SocialData _data;

	public static GooglePlayManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GooglePlayManager>();
				if (_instance == null)
				{
					_instance = new GameObject("[GOOGLE_PLAY]").AddComponent<GooglePlayManager>();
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
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		platform = "android";
		base.Awake();
		DataManager.LoadBinaryData<SocialData>(Application.persistentDataPath + "/social.dat", out _data);
		if (_data == null)
		{
			_data = new SocialData();
		}
		if (_data.isConnected)
		{
			authenticate();
		}
	}

	public void isConnected(bool value)
	{
		_data.isConnected = value;
		DataManager.SaveBinaryData<SocialData>(Application.persistentDataPath + "/social.dat", _data);
	}
}
