using UnityEngine;

/// <summary>
/// Enter waiting room action.
/// </summary>
public class EnterWaitingRoomAction : NetworkAction
{
    #region Methods

    /// <summary>
    /// Enter waiting room.
    /// </summary>
    public override void execute()
    {
        base.execute();
        // Success or failure follows when the request ends.
        AsynchronousNetworkManager.instance.enterWaitingRoom(onSuccess.Invoke, onFailure.Invoke);
    }

    #endregion
}
