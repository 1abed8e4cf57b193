using UnityEngine.UI;

/// <summary>
/// A Graphic that draws nothing: it only gives raycasts a target.
/// </summary>
public class NonDrawingGraphic : Graphic
{
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
    }
}
