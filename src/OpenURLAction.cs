/*
 * Menu action that opens the configured link through Application.OpenURL.
 */
using UnityEngine;

public class OpenURLAction : MenuAction
{
    public string link;
    public override void execute()
    {
        base.execute();

        Application.OpenURL(link);
    }
}
