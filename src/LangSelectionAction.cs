/*
 * Menu action that sets LanguageManager's current language to the chosen one.
 */
using UnityEngine;

public class LangSelectionAction : MenuAction 
{
    public Language lang;

    public override void execute()
    {
        base.execute();

        LanguageManager.instance.lang = lang;
    }
}
