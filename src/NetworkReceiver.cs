/*
 * Polls the server for the partner's moves: receiveCoroutine waits secureWaitingTime, then runs
 * the network manager's receiveCoroutine with onReceiveData as its callback, pausing loopTime
 * seconds between requests until a reply sets _done. onReceiveData reads a pipe-separated reply:
 * "end", or "none" with a true flag, marks the room closed and queues a GameManager interruption,
 * while a list of punchline indices with a flag adds them to GameManager and switches turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Network receiver.
/// </summary>
public class NetworkReceiver : MonoBehaviour
{
    #region Private attributes

    private bool _done;

    /// <summary>
    /// Cleared by stopReceiving and never set back here, so later startReceiving calls start
    /// nothing.
    /// </summary>
    private bool _canLaunchCoroutine = true;

    #endregion

    #region Exposed attributes

    /// <summary>
    /// The time loop to receive messages.
    /// </summary>
	public float loopTime = 5f;

    public float secureWaitingTime = 1f;

    #endregion

    private void stopReceiving()
    {
        _canLaunchCoroutine = false;
        StopCoroutine("receiveCoroutine");
    }

    /// <summary>
    /// Start to wait for punchlines.
    /// </summary>
    public void startReceiving()
    {
        // No check for a loop already running is made, so each call starts its own loop.
        if(_canLaunchCoroutine)
            StartCoroutine("receiveCoroutine");
    }


    /// <summary>
    /// Waits for the punchlines on loop.
    /// </summary>
    private IEnumerator receiveCoroutine()
    {
        yield return new WaitForSeconds(secureWaitingTime);

        _done = false;
        do
        {
            yield return AsynchronousNetworkManager.instance.StartCoroutine(
                AsynchronousNetworkManager.instance.receiveCoroutine(onReceiveData));
            // A failed request never calls onReceiveData, so _done keeps its value and the loop
            // waits and asks again.
            if(!_done)
                yield return new WaitForSeconds(loopTime);
        }
        while(!_done);
    }

    /// <summary>
    /// Will be called when data is received.
    /// </summary>
    /// <param name="message">Message.</param>
    private void onReceiveData(string message)
    {
        string[] utterances = message.Split('|');
        switch(utterances[0])
        {
            case "end":
                _done = true;
                AsynchronousNetworkManager.instance.isClosed = true;
                Delayer.instance.addMethodToWaitList<GameManager>(GameManager.instance, "interruption", null, Delayer.Mode.Time, 0f, false, 1);
                break;

            case "none":
                _done = false;
                bool noneClosed;
                // A missing or unparsable flag leaves isClosed as it was and polling goes on.
                if(utterances.Length > 1 && bool.TryParse(utterances[1], out noneClosed))
                {
                    AsynchronousNetworkManager.instance.isClosed = noneClosed;
                    if(AsynchronousNetworkManager.instance.isClosed)
                    {
                        _done = true;
                        Delayer.instance.addMethodToWaitList<GameManager>(GameManager.instance, "interruption", null, Delayer.Mode.Time, 0f, false, 1);
                    }
                }
                break;

            default:
                bool closed;
                // For the reply "3,8|false", utterances is ["3,8", "false"]; a reply without a
                // parsable flag keeps polling.
                if(utterances.Length < 2 || !bool.TryParse(utterances[1], out closed))
                {
                    _done = false;
                    return;
                }

                string[] punchlineIds = utterances[0].Split(',');
                int punchlinesCount = SearchEngine.instance.punchlines.Length;
                List<int> parsedPunchlines = new List<int>();
                for(int i = 0; i < punchlineIds.Length; ++i)
                {
                    int punchlineIndex;
                    // One unparsable or out-of-range index rejects the whole reply before anything
                    // is added, so no part of a batch reaches GameManager.
                    if(!int.TryParse(punchlineIds[i], out punchlineIndex) || punchlineIndex < 0 || punchlineIndex >= punchlinesCount)
                    {
                        _done = false;
                        return;
                    }
                    parsedPunchlines.Add(punchlineIndex);
                }

                _done = true;
                GameManager.instance.receivedPunchlines.AddRange(parsedPunchlines);

                // Played lines leave the head of the list (GameManager.endReceived), so [0] is the
                // oldest received punchline not yet played.
                GameManager.instance.selectedPunchline = SearchEngine.instance.punchlines[GameManager.instance.receivedPunchlines[0]];
                GameManager.instance.switchTurn();
                // isClosed is set only after switchTurn returns, so code run by switchTurn still
                // sees the earlier value.
                AsynchronousNetworkManager.instance.isClosed = closed;
                break;
        }
    }

    /// <summary>
    /// Update the name of the images for the both players.
    /// </summary>
    /// <param name="tags">Tags of both players, separated by '|'.</param>
    public void updatePlayersTags(string tags)
    {
        // The first part goes to player01 and the second to player02.
        string[] playerTags = tags.Split('|');
        GameManager.instance.player01.setTags(playerTags[0]);
        GameManager.instance.player02.setTags(playerTags[1]);
    }
}
