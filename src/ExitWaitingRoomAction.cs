using UnityEngine;

/// <summary>
/// Exit waiting room action.
/// </summary>
public class ExitWaitingRoomAction : NetworkAction
{
    #region Methods

    /// <summary>
    /// Exit waiting room.
    /// </summary>
    public override void execute()
    {
        base.execute();
        // Success or failure follows when the request ends.
        AsynchronousNetworkManager.instance.exitWaitingRoom(onSuccess.Invoke, onFailure.Invoke);
    }

    #endregion
}
