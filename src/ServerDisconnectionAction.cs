using UnityEngine;

/// <summary>
/// Server disconnection action.
/// </summary>
public class ServerDisconnectionAction : NetworkAction
{
    #region Methods

    /// <summary>
    /// Closes the current room, if any.
    /// </summary>
    public override void execute()
    {
        base.execute();

        // With no room, there is nothing to close, so success is reported at once.
        if(AsynchronousNetworkManager.instance.roomID == -1)
        {
            onSuccess.Invoke();
        }
        else
        {
            AsynchronousNetworkManager.instance.closeRoom(onSuccess.Invoke, onFailure.Invoke);
        }
    }

    #endregion
}
