/*
 * Keeps named float counters that are created on demand and changed with operators whose operand
 * text may be a number or another counter's name. After each change a CounterBehavior applies its
 * code: 'c' clamps to min..max, 'l' wraps past either bound to the other side, and anything else
 * leaves the value alone. copyCountersTo makes independent copies, while copyCountersFrom adopts
 * the given objects themselves. destroyAllTemporaryCounters drops every counter whose name starts
 * with "t_".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class CountersManager : MonoBehaviour
{
	private static CountersManager _instance;
	public static CountersManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<CountersManager>();
				
				if(_instance == null)
				{
					_instance = new GameObject("[COUNTERS_MANAGER]").AddComponent<CountersManager>();
				}
			}
			
			return _instance;
		}
	}

	private Dictionary<string, CounterBehavior> _counters;
	public Dictionary<string, CounterBehavior> counters
	{
		get
		{
			return _counters;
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
			DestroyImmediate(gameObject);
			return ;
		}
		
		_counters = new Dictionary<string, CounterBehavior>();
	}

	public void copyCountersTo(Dictionary<string, CounterBehavior> to)
	{
		to.Clear();
		
		foreach(KeyValuePair<string, CounterBehavior> kvp in _counters)
		{
			to.Add(kvp.Key, new CounterBehavior(kvp.Value));
		}
	}

	public void copyCountersFrom(Dictionary<string, CounterBehavior> from)
	{
		_counters.Clear();
		
		foreach(KeyValuePair<string, CounterBehavior> kvp in from)
		{
			_counters.Add(kvp.Key, kvp.Value);
		}
	}

	public void addCounter(string name, string value = "", char behavior = 'n', int min = 0, int max = 0)
	{
		// An existing name keeps its value and settings.
		if(_counters.ContainsKey(name))
		{
			return ;
		}

		_counters.Add(name, new CounterBehavior(returnFloat(value), behavior, min, max));
	}

	public void updateCounter(string name, string valueToAdd, char operatorToUse = '+')
	{
		// A missing counter is created with valueToAdd as its starting value, ignoring the
		// operator: updateCounter("x", "5", '*') on an unknown x gives 5, not 0.
		if(!_counters.ContainsKey(name))
		{
			addCounter(name, valueToAdd);
			return ;
		}
		
		_counters[name].setValue(returnFloat(valueToAdd), operatorToUse);
	}

	public void setCounter(string name, float value)
	{
		// Unknown names are ignored here, unlike in updateCounter.
		if(!_counters.ContainsKey(name))
		{
			return ;
		}

		_counters[name].setValue(value, '=');
	}
	
	public bool getCounterValue(string name, out float value)
	{
		value = -1f;
		
		if(!_counters.ContainsKey(name))
		{
			return false;
		}

		value = _counters[name].value;
		return true;
	}

	public void destroyAllTemporaryCounters()
	{
		// Names are collected into a list first because removing from a Dictionary while
		// enumerating it throws.
		List<string> removeList = new List<string>(_counters.Count);

		foreach(KeyValuePair<string, CounterBehavior> kvp in _counters)
		{
			if(kvp.Key.Length < 2)
				continue ;

			if(kvp.Key[1] != '_')
				continue ;

			if(kvp.Key[0] != 't')
				continue ;

			removeList.Add(kvp.Key);
		}

		for(int i = 0 ; i < removeList.Count ; ++i)
		{
			_counters.Remove(removeList[i]);
		}
	}

	private float returnFloat(string value)
	{
		// A counter name may stand in for a number, and an empty value counts as 0; otherwise
		// float.Parse throws on text that is not numeric.
		if(_counters.ContainsKey(value))
			return _counters[value].value;

		if(value == string.Empty)
			return 0f;
		
		return float.Parse(value, CultureInfo.InvariantCulture);
	}
}

public class CounterBehavior
{
	public float value;
	public char behavior;
	public int min, max;

	public CounterBehavior(float value, char behavior, int min, int max)
	{
		this.value = value;
		this.behavior = behavior;

		this.min = min;
		this.max = max;
	}

	public CounterBehavior(CounterBehavior other)
	{
		this.value = other.value;
		this.behavior = other.behavior;
		
		this.min = other.min;
		this.max = other.max;
	}
	
	public void setValue(float value, char operatorToUse)
	{
		switch (operatorToUse)
		{
		case '+':
			this.value += value;
			break;
		case '-':
			this.value -= value;
			break;
		case '*':
			this.value *= value;
			break;
		// Division uses the '÷' character, not '/'. An unmatched operator leaves the value alone,
		// but the behavior still runs.
		case '÷':
			this.value /= value;
			break;
		case '=':
			this.value = value;
			break;
		}

		applyBehavior();
	}
	
	public void setValue(CounterBehavior other, char operatorToUse)
	{
		setValue(other.value, operatorToUse);
	}

	private void applyBehavior()
	{
		switch (this.behavior)
		{
			case 'c':
				this.value = Mathf.Clamp(this.value, this.min, this.max);
				break;
				
			// Wraps once by the overshoot: with min 0 and max 10, 12 becomes 2 and -3 becomes 7,
			// but 25 becomes 15, which is still above max.
			case 'l':
				if(this.value < this.min)
				{
					this.value = this.max - (this.min - this.value);
				}
				else if(this.value > this.max)
				{
					this.value = this.min + (this.value - this.max);
				}
				break;

			default:
				break;
		}
	}
}
