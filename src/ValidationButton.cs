/*
 * Enables the button and plays its ReceiverCanvasAlpha only while both m_first and m_last hold
 * text, and disables it and rewinds the fade otherwise.
 */
using UnityEngine;

/// <summary>
/// Validation button change its state.
/// </summary>
public class ValidationButton : MonoBehaviour
{
    #region Exposed attributes

    public UnityEngine.UI.Text m_first;
    public UnityEngine.UI.Text m_last;

    #endregion

    #region Private attributes

    UnityEngine.UI.Button m_button;

    ReceiverCanvasAlpha m_canvasAlpha;

    #endregion

    #region Methods

    /// <summary>
    /// Initialization.
    /// </summary>
    private void Awake()
    {
        m_button = GetComponent<UnityEngine.UI.Button>();
        m_canvasAlpha = GetComponent<ReceiverCanvasAlpha>();
    }

    /// <summary>
    /// Raises the update event.
    /// </summary>
    private void Update()
    {
        // Checked every frame, so play or rewind is called on each frame the condition holds, not
        // only when it changes.
        if(string.IsNullOrEmpty(m_first.text) || string.IsNullOrEmpty(m_last.text))
        {
            m_button.interactable = false;
            m_canvasAlpha.rewind();
        }
        else
        {
            m_button.interactable = true;
            m_canvasAlpha.play();
        }
    }

    #endregion
}
