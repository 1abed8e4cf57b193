/*
 * Writes UI-driven values into ValuesManager: the debug flag, settings.delayBetweenActions and the
 * current player, chosen by enum index.
 */
using UnityEngine;

public class SetValuesManager : MonoBehaviour
{
	public void setDebugMode(bool value)
    {
        ValuesManager.instance.debugMode = value;
    }
    public void setDelay(float value)
    {
        ValuesManager.instance.settings.delayBetweenActions = value;
    }
    public void setPlayer(int value)
    {
        ValuesManager.instance.changePlayer(value);
    }
}
