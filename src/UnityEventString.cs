/*
 * Serializable UnityEvent with a string argument, used for EventsManager's inspector events.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventString : UnityEvent<string>
{
}
