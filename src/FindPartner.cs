/*
 * Polls the server for a partner by running the network manager's findPartnerCoroutine, waiting
 * loopTime seconds between tries, and invokes onSuccess once the manager holds a room ID other
 * than -1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Find partner.
/// </summary>
public class FindPartner : MonoBehaviour
{
    #region Exposed attributes

    public float loopTime = 30f;

    [Header("Events")]
    public UnityEvent onSuccess = new UnityEvent();
    #endregion

    #region Methods

    public void start()
    {
        StartCoroutine("findPartner");
    }

    public void stop()
    {
        StopCoroutine("findPartner");
    }

    private IEnumerator findPartner()
    {
        bool done = false;

        do
        {
            // The request runs on the manager's object, so stop() ends this loop but not a request
            // already under way.
            yield return AsynchronousNetworkManager.instance.StartCoroutine("findPartnerCoroutine");

            if(AsynchronousNetworkManager.instance.roomID == -1)
            {
                yield return new WaitForSeconds(loopTime);
            }
            else
            {
                done = true;
            }
        }
        while(!done);

        onSuccess.Invoke();
    }

    #endregion
}
