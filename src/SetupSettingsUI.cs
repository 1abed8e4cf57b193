/*
 * At Start, copies the current ValuesManager values into the delay slider, the optional debug
 * toggle and the player dropdown, so the controls show the stored state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetupSettingsUI : MonoBehaviour
{
    public Slider delaySlider;
    public Toggle debugModeToggle;
    public Dropdown playersDropdown;
    private void Start()
    {
        delaySlider.value = ValuesManager.instance.settings.delayBetweenActions;
        if (debugModeToggle != null)
            debugModeToggle.isOn = ValuesManager.instance.debugMode;
        playersDropdown.value = (int)ValuesManager.instance.player;
    }
}
