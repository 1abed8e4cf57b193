/*
 * Forwards background, character and kinematic names, and an end signal, to UnityEvents set up in
 * the inspector. While ValuesManager is retrieving, background and character changes are held
 * back, keeping only the latest of each, and onEndRetrieving replays them once GameManager signals
 * the end. That listener is registered only if retrieving is already true in Start. Kinematic
 * launches and the end signal are never held back.
 */
using UnityEngine;
using UnityEngine.Events;

// Manager modifié pour gérer les événements pour la version du peldavo
public class EventsManager : MonoBehaviour
{
	#region Singleton
	private static EventsManager _instance = null;
	public static EventsManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<EventsManager>();
				
				if(_instance == null)
				{
					_instance = new GameObject("[BACKGROUNDS_MANAGER]").AddComponent<EventsManager>();
				}
			}
			
			return _instance;
		}
	}
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else if(_instance != this)
		{
			// A duplicate removes only this component; its GameObject stays.
			DestroyImmediate(this);
			return ;
		}
	}
	#endregion
	
	[Header("Events")]
	public UnityEventString onChangeBackground;
	public UnityEventString onChangeCharacter;
	public UnityEventString onLaunchKinematic;

	public UnityEvent onEnd = new UnityEvent();
	
	private string _waitingKinematic;
	private string _retainedBackground;
	private string _retainedCharacter;

	void Start()
	{
		if(ValuesManager.instance.retrieving)
		{
			GameManager.instance.onEndRetrieving.AddListener(onEndRetrieving);
		}
	}
	
	public void changeBackground(string newBackgroundName)
	{
		if(ValuesManager.instance.retrieving)
		{
			_retainedBackground = newBackgroundName;
			return ;
		}

		if(onChangeBackground != null)
		{
			onChangeBackground.Invoke(newBackgroundName);
		}
	}
	
	public void changeCharacter(string newCharacterName)
	{
		if(ValuesManager.instance.retrieving)
		{
			_retainedCharacter = newCharacterName;
			return ;
		}

		if(onChangeCharacter != null)
		{
			onChangeCharacter.Invoke(newCharacterName);
		}
	}

	public void launchKinematic(string kinematic)
	{
		if(onLaunchKinematic != null)
		{
			onLaunchKinematic.Invoke(kinematic);
		}
	}

	public void launchEnd()
	{
		onEnd.Invoke();
	}

	public void onEndRetrieving()
	{
		// The replay goes back through changeBackground and changeCharacter, so it only reaches
		// listeners if retrieving is false by then.
		if(!string.IsNullOrEmpty(_retainedBackground))
		{
			changeBackground(_retainedBackground);
		}

		if(!string.IsNullOrEmpty(_retainedCharacter))
		{
			changeCharacter(_retainedCharacter);
		}
	}
}
