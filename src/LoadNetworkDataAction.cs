using UnityEngine;
using System.Collections;

/// <summary>
/// Load network data action.
/// </summary>
public class LoadNetworkDataAction : NetworkAction
{
    #region Exposed attributes

    public string sceneToLoad = "scene-test_online";

    #endregion

    #region Methods

    /// <summary>
    /// Retrieves the player id or create it.
    /// </summary>
    public override void execute()
    {
        base.execute();
        NetworkDataManager.instance.load();
        StartCoroutine("waitNextFrameCoroutine");
    }

    /// <summary>
    /// Waits one frame and evaluate if the operation succeeded of not.
    /// </summary>
    /// <returns>The next frame coroutine.</returns>
    private IEnumerator waitNextFrameCoroutine()
    {
        yield return null;
        // Runs one frame after loading; a restored room ID other than -1 means a saved game can be
        // resumed.
        if(AsynchronousNetworkManager.instance.roomID != -1)
        {
            NetworkDataManager.instance.loadServerURL();
            // The retrieving flag makes onSwitchTurn skip sending while the old moves are
            // replayed.
            ValuesManager.instance.retrieving = true;
            ApplicationManager.instance.switchScene(sceneToLoad);
            onSuccess.Invoke();
        }
        else
        {
            onFailure.Invoke();
        }
    }

    #endregion
}
