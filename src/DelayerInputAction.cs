/*
 * Releases the Delayer's wait for input, from a menu action or an upward quick swipe, but only
 * once the text feed is near its bottom.
 */
using UnityEngine;

public class DelayerInputAction : MenuAction
{
    #region Methods
    public override void execute()
    {
        base.execute();

        if (TextUpdater.instance.isAtBottom(.1f) == false)
        {
            return;
        }

        Delayer.instance.waitForInput(false);
    }
    public void Update()
    {
        if (Swipe.QuickSwipe(Swipe.Direction.Up))
        {
            execute();
        }
    }
    #endregion
}
