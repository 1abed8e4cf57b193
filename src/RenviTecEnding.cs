/*
 * Polls the timeline every frame. Once the percentage reaches 100, it disables itself and runs
 * launchEnd one second later. launchEnd points a fixed contact's lines at its first punchline
 * tagged "Ending", reads it, hides every other contact and selects that contact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RenviTecEnding : MonoBehaviour
{
    public void launchEnd()
    {
        Contact c = ContactsManager.instance.getContact("Igor Chlenski");
        for(int i = 0; i < c.lines.punchlines.Length; i++)
        {
            if(c.lines.punchlines[i].isTagged("Ending"))
            {
                c.lines.current = c.lines.punchlines[i];
                c.lines.read();
                break;
            }
        }
        ContactsManager.instance.hideAllContacts(c);
        c.onClick();
    }
	
	private void Update()
    {
	    if(Timeline.instance.getPercent() >= 100.0f)
        {
            StartCoroutine(wait());
            // Disabling the component stops Update, but the coroutine started just above keeps
            // running.
            enabled = false;
        }
	}

    private IEnumerator wait()
    {
        yield return new WaitForSeconds(1.0f);
        launchEnd();
    }
}
