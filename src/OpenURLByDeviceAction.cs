/*
 * Menu action holding separate android and ios link strings, with execute running the base
 * MenuAction behaviour.
 */
using UnityEngine;

public class OpenURLByDeviceAction : MenuAction
{
    public string android;
    public string ios;
    public override void execute()
    {
        base.execute();
    }
}
