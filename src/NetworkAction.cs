/*
 * Base for menu actions that reach the server; subclasses call execute here first, then report the
 * outcome through onSuccess or onFailure.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Network action.
/// </summary>
public abstract class NetworkAction : MenuAction
{
    #region Exposed attributes

    [Header("Events")]
    public UnityEvent onSuccess = new UnityEvent();
    public UnityEvent onFailure = new UnityEvent();

    #endregion

    #region Public methods

    /// <summary>
    /// Execute this instance.
    /// </summary>
    public override void execute()
    {
        base.execute();
    }

    #endregion
}
