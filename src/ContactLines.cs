using UnityEngine;

/// <summary>
/// The lines of one contact, beside its Contact: loaded and searched through the SearchEngine,
/// whose punchlines are swapped for this contact's before each search.
/// </summary>
public class ContactLines : MonoBehaviour
{
    /// <summary>
    /// Generic answers sent by every contact, read by the load markup as "failures".
    /// </summary>
    public static int failures;

    public Punchline[] punchlines;
    public Punchline current { get; set; }

    private Contact m_contact;

    private void Awake()
    {
        m_contact = GetComponent<Contact>();
    }

    public static void addBanTag(string tag)
    {
        SearchEngine.instance.addBanTag(tag);
    }

    /// <summary>
    /// Loads "Lines/file/file_game-data" and posts its Start line in the contact's thread.
    /// </summary>
    public void loadPunchlines(string file)
    {
        SearchEngine.instance.loadPunchlines(file);
        punchlines = SearchEngine.instance.punchlines;
        current = SearchEngine.instance.getFirstPunchlineWithTag("Start");
        current.read(m_contact.messagesArea);
    }

    /// <summary>
    /// Answers with the first of current's children that SearchEngine.nextTurn keeps, which
    /// becomes current; with none, a generic answer is sent and current stays.
    /// </summary>
    public void read()
    {
        SearchEngine.instance.punchlines = punchlines;
        Punchline[] next = SearchEngine.instance.nextTurn(current);
        if (next.Length == 0)
        {
            failures++;
            RenviTecTextUpdater.instance.addMessage(m_contact.messagesArea, m_contact.returnGenericAnswer(), "Contact",
                                                    RenviTecTextUpdater.From.PNJ);
            return;
        }
        current = next[0];
        current.read(m_contact.messagesArea);
    }
}
