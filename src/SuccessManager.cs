/*
 * Scene-persistent singleton that rebroadcasts completed success names through
 * completeSuccessEvent, to which SocialCenterManager subscribes; with no subscriber,
 * completeSucces does nothing.
 */
using UnityEngine;
using System;

public class SuccessManager : MonoBehaviour
{
	private static SuccessManager _instance;
	public static SuccessManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<SuccessManager>();
				
				if(_instance == null)
				{
					_instance = new GameObject("[SUCCESS_MANAGER]").AddComponent<SuccessManager>();
				}
			}
			
			return _instance;
		}
	}

	public event Action<string> completeSuccessEvent;
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else if(_instance != this)
		{
			DestroyImmediate(gameObject);
			return ;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	public void completeSucces(string name)
	{
		if(completeSuccessEvent != null)
		{
			completeSuccessEvent(name);
		}
	}
}
