using UnityEngine;

/// <summary>
/// Server disconnection action.
/// </summary>
public class ServerDisconnectionAction : NetworkAction
{
    #region Methods

    /// <summary>
    /// Closes the current room, if any, then removes the player from the server.
    /// </summary>
    public override void execute()
    {
        base.execute();

        // With no room, there is nothing to close, so the player is removed at once.
        if(AsynchronousNetworkManager.instance.roomID == -1)
        {
            removePlayer();
        }
        else
        {
            AsynchronousNetworkManager.instance.closeRoom(removePlayer, onFailure.Invoke);
        }
    }

    /// <summary>
    /// Removes the player from the server.
    /// </summary>
    private void removePlayer()
    {
        AsynchronousNetworkManager.instance.removePlayerFromDataBase(onSuccess.Invoke, onFailure.Invoke);
    }

    #endregion
}
