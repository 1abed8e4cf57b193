/*
 * Queues method calls found by reflection and runs them one at a time, each after its own wait
 * counted with GameTime.DeltaTime, or after an input signal. Four parallel lists hold each entry's
 * target, method, parameters and wait, and they are always changed together at the same index.
 * Update times the head entry; invokeCurrentMethod calls it, drops it and loads the next wait.
 * Zero waits run at once, and a -1 wait stops the queue until waitForInput(false) releases it.
 * While paused, nothing is invoked.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public class Delayer : MonoBehaviour
{
	private static Delayer _instance;
	public static Delayer instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<Delayer>();
				
				if(_instance == null)
				{
					_instance = new GameObject("[DELAYER]").AddComponent<Delayer>();
				}
			}
			
			return _instance;
		}
	}
	
	public enum Mode
	{
		Time,
		Input
	}
	
	private float _deltaTime = 0.7f, _timer = 0.7f;

	public event Action<bool> waiting;

	private bool _isPaused;

	private bool _waitForInput;
	
	private List<object> _objects;
	private List<MethodInfo> _methods;
	private List<object[]> _parameters;
	private List<float> _times;
	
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
		
		_objects = new List<object>(5);
		_methods = new List<MethodInfo>(5);
		_parameters = new List<object[]>(5);
		_times = new List<float>(5);
	}

	void Start()
	{
		_deltaTime = _timer = ValuesManager.instance.settings.delayBetweenActions;
	}

	public void restart()
	{
		pause(false);
	}

	public void pause(bool value)
	{
		_isPaused = value;
	}

	public void waitForInput(bool value)
	{
		_waitForInput = value;

		if (waiting != null)
		{
			waiting (value);
		}

		if(!value)
		{
			invokeCurrentMethod();
		}
	}
	
	/// <summary>
	/// T is the type searched for a public method named methodName. Mode.Time needs modeValue to
	/// parse as a float, or the call is dropped; Mode.Input stores -1. rightAfter inserts at
	/// insertionIndex, by default just behind the head, and that index must not exceed the queue
	/// length. Index 0 makes the entry the next to run and applies its wait without resetting the
	/// timer.
	/// </summary>
	public void addMethodToWaitList<T>(object target, string methodName, object[] parameters, Mode mode, object modeValue = null, bool rightAfter = false, int insertionIndex = 1)
	{
		float time = 0f;
		
		switch(mode)
		{
			case Mode.Time:
				if(!float.TryParse(modeValue.ToString(), out time))
					return ;
				break;
				
			case Mode.Input:
				time = -1f;
				break;
		}
		
		if(rightAfter)
		{
			_objects.Insert(insertionIndex, target);
			_methods.Insert(insertionIndex, typeof(T).GetMethod(methodName));
			_parameters.Insert(insertionIndex, parameters);
			_times.Insert(insertionIndex, time);

			if(insertionIndex == 0)
			{
				_deltaTime = time;

				if(time == -1f)
				{
					waitForInput(true);
				}
			}
		}
		else
		{
			_objects.Add(target);
			_methods.Add(typeof(T).GetMethod(methodName));
			_parameters.Add(parameters);
			_times.Add(time);

			// An entry added to an empty queue waits its own time, or for input, before it runs.
			if(_times.Count == 1)
			{
				_deltaTime = time;
				_timer = 0;

				if(time == -1f)
				{
					waitForInput(true);
				}
			}
		}
	}
	
	public void removeLastMethod()
	{
		if(_methods.Count == 0)
			return ;
		
		_objects.RemoveAt(_objects.Count - 1);
		_methods.RemoveAt(_methods.Count - 1);
		_parameters.RemoveAt(_parameters.Count - 1);
		_times.RemoveAt(_times.Count - 1);
	}

	void Update()
	{
		if(_isPaused || _waitForInput)
		{
			return ;
		}

		if(_objects.Count == 0)
		{
			// With an empty queue the timer is held full; an entry added then sets its own wait.
			_timer = _deltaTime;
			return ;
		}

		_timer += GameTime.instance.DeltaTime;
		
		if(_timer < _deltaTime)
		{
			return ;
		}

		invokeCurrentMethod();
	}

	private void invokeCurrentMethod()
	{
		if(_isPaused)
		{
			return ;
		}

		// The entry is removed only after Invoke returns, so a call queued from inside it with
		// rightAfter at index 1 becomes the next to run.
		_methods[0].Invoke(_objects[0], _parameters[0]);

		_objects.RemoveAt(0);
		_methods.RemoveAt(0);
		_parameters.RemoveAt(0);
		_times.RemoveAt(0);

		_timer = 0;

		if(_methods.Count == 0)
		{
			return ;
		}

		_deltaTime = _times[0];

		// A negative wait raises waiting and halts Update until waitForInput(false). A zero wait
		// recurses, so waits of 0, 0 and 2 after the head run two calls at once and the third
		// after a further wait of 2.
		if(_deltaTime < 0)
		{
			waitForInput(true);
		}

		if(_deltaTime == 0)
		{
			invokeCurrentMethod();
		}
	}
}
