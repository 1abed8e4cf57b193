/*
 * Holds a named integer threshold and a comparison symbol; CompareTo reads as otherValue symbol
 * value, so ">=" with 3 accepts 3.5, and an unknown symbol always gives false.
 */
using UnityEngine;

public class Counter {
	public string name;
	public string symbol;
	public int value;

	public Counter(){ }

	public Counter(string name, string symbol, int value){
		this.name = name;
		this.symbol = symbol;
		this.value = value;
	}

	public Counter(Counter other){
		name = other.name;
		symbol = other.symbol;
		value = other.value;
	}

	public bool CompareTo(float otherValue){
		switch (symbol) {
		case "=":
			return otherValue == value;
		case ">":
			return otherValue > value;
		case "<":
			return otherValue < value;
		case ">=":
			return otherValue >= value;
		case "<=":
			return otherValue <= value;
		default:
			return false;
		}
	}
}
