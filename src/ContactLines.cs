using UnityEngine;

/// <summary>
/// The lines of one contact (declared for the build; its behaviour comes with the chat scene).
/// </summary>
public class ContactLines : MonoBehaviour
{
    public static int failures;

    public Punchline[] punchlines;
    public Punchline current { get; set; }

    public static void addBanTag(string tag)
    {
    }

    public void loadPunchlines(string file)
    {
    }

    public void read()
    {
    }
}
