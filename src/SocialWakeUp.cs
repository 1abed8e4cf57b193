using UnityEngine;

/// <summary>
/// Holds no behaviour; Start is empty.
/// </summary>
public class SocialWakeUp : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}

}
