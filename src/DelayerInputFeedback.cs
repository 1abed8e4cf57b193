/*
 * Starts hidden and shows this object and the feed's waiting feedback whenever the Delayer raises
 * its waiting event.
 */
using UnityEngine;

public class DelayerInputFeedback : MonoBehaviour
{
    private void Start()
    {
        Delayer.instance.waiting += onWaiting;
        gameObject.SetActive(false);
    }
    public void onWaiting(bool value)
    {
        gameObject.SetActive(value);
        TextUpdater.instance.activateWaitingFeedback(value);
    }
}
