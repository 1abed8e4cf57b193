/*
 * Sets the server base address stored in ValuesManager. Start applies serverURL, and
 * onValueChanged maps a selector index to one of the three address fields.
 */
using UnityEngine;

public class ChangeServerAction : MonoBehaviour
{
    public string serverURL = "http://test-server.example/";
    public string boxURL = "http://203.0.113.10:80/";
    public string localURL = "http://192.168.1.12:80/";
    private void Start()
    {
        ValuesManager.instance.serverURL = serverURL;
    }
    public void onValueChanged(int value)
    {
        string url = "";
        // Index 0 picks serverURL and 1 picks boxURL. Any other value, negatives included, falls
        // through to localURL.
        switch(value)
        {
            case 0:
                url = serverURL;
                break;
            case 1:
                url = boxURL;
                break;
            default:
                url = localURL;
                break;
        }

        ValuesManager.instance.serverURL = url;

    }
}
