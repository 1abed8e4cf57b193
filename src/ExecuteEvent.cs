/*
 * Invokes a UnityEvent after delay seconds, optionally from Start. Awake clamps negative delays to
 * zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class ExecuteEvent : MonoBehaviour
{
    public bool playAtStart;
    public float delay;
    public UnityEvent toExecute = new UnityEvent();

    void Awake()
    {
        if(delay < 0)
        {
            delay = 0;
        }
    }
    void Start()
    {
        if (playAtStart)
        {
            play();
        }
    }
    public void play()
    {
        // Stopping the named coroutine first cancels any pending wait, so repeated play calls fire
        // the event once, delay seconds after the last call.
        StopCoroutine("coroutine");
        StartCoroutine("coroutine");
    }
    private IEnumerator coroutine()
    {
        yield return new WaitForSeconds(delay);
        toExecute.Invoke();
    }
}
