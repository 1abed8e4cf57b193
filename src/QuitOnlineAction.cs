/*
 * Shows a yes/no in-game popup with translated ui entry 2, passing null and then onExecute.Invoke
 * as its callbacks.
 */
using UnityEngine;
using UnityEngine.Events;

public class QuitOnlineAction : MenuAction
{
    public UnityEvent onExecute = new UnityEvent();
    public override void execute()
    {
        base.execute();

        InGamePopup.instance.display(LanguageManager.instance.loadTraduction("ui", 2), InGamePopup.Mode.YesNo, null, onExecute.Invoke);
    }
}
