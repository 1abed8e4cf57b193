using UnityEngine;

/// <summary>
/// Server connection action.
/// </summary>
public class ServerConnectionAction : NetworkAction
{
    #region Methods

    /// <summary>
    /// Add this player to data base.
    /// </summary>
    public override void execute()
    {
        base.execute();
        // Outcome is reported later through the callbacks; the server URL is saved right away,
        // whatever the result.
        AsynchronousNetworkManager.instance.addNewPlayerToDataBase(onSuccess.Invoke, onFailure.Invoke);
        NetworkDataManager.instance.saveServerURL();
    }
    #endregion
}
