/*
 * Starts a black PlaneFader fade whose callback destroys this object and then unpauses the
 * Delayer.
 */
using UnityEngine;

public class DestroyKinematic : MonoBehaviour
{
    #region Methods
    public void execute()
    {
        PlaneFader.instance.fadeInOut(1f, Color.black, destroy, true);
    }
    public void destroy()
    {
        Destroy(this.gameObject);
        Delayer.instance.pause(false);
    }
    #endregion
}
