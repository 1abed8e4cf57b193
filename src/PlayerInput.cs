/*
 * Sends the player's typed line when editing ends or when the send button is clicked. updateGame
 * posts it as a player message, tags it through RenviTecRegex, advances the Timeline, marks the
 * contact's lines read and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(InputField))]
public class PlayerInput : MonoBehaviour
{
    public Button send;
    public AudioClip clip;

    InputField m_field;
    AudioSource m_source;

    private void Awake()
    {
        m_field = GetComponent<InputField>();

        m_field.onEndEdit.AddListener(addToMessagesArea);
        send.onClick.AddListener(onSendClick);
    }

    private void Start()
    {
        m_source = GameObject.Find("fx_source").GetComponent<AudioSource>();
    }

    public InputField field { get { return m_field; } }

    public void addToMessagesArea(string text)
    {
        // This runs before the field is cleared because updateGame posts m_field.text, not its
        // argument.
        updateGame(text);

        m_field.text = string.Empty;
        
        if (EventSystem.current.alreadySelecting)
        {
            return;
        }
        // Clearing the selection and then reselecting keeps the field focused for the next line.
        EventSystem.current.SetSelectedGameObject(null);
        m_field.Select();
    }

    public void onSendClick()
    {
        updateGame(m_field.text);
        m_field.text = string.Empty;
    }

    void updateGame(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        // Input is dropped while the current contact still has queued messages waiting.
        if (!Contact.current.messagesArea.waitingListIsEmpty())
        {
            return;
        }
        RenviTecTextUpdater.instance.addMessage(m_field.text, "Player", RenviTecTextUpdater.From.Player);
        RenviTecRegex.instance.check(text, Contact.current);
        Timeline.instance.add();
        Contact.current.lines.read();

        if (clip != null)
        {
            m_source.PlayOneShot(clip);
        }
    }
}
