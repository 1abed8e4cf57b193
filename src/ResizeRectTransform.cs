/*
 * Widens this rect to the first child Text's preferred width plus horizontalOffset on each side.
 * For example, a text width of 200 and an offset of 10 give 220.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeRectTransform : MonoBehaviour
{
    private RectTransform _rectTransform;
    private Text _text;
    public float horizontalOffset = 10f;

    #region Methods
    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _text = GetComponentInChildren<Text>();
    }
    public void resize()
    {
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _text.preferredWidth + horizontalOffset * 2f);
    }
    #endregion
}
