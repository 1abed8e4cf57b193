/*
 * Windowed at 92% of screen height, width 0.8 of that: 1080 gives 794 by 993.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour
{
    private void Awake()
    {
        int height = (int)(Screen.currentResolution.height * 0.92f);
        int width = (int)(0.8f * height);

        Screen.SetResolution(width, height, false);
    }
}
