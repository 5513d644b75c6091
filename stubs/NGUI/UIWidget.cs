// Stand-in for NGUI's UIWidget (NGUI is not available here): a rectangle of the 2D UI. It keeps its
// colour (alpha = colour.a), size, depth, pivot and aspect settings; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public Pivot pivot = Pivot.Center;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    public override float alpha
    {
        get => color.a;
        set { var c = color; c.a = value; color = c; }
    }

    /// <summary>Sizes the widget to its art; without art data there is nothing to adjust.</summary>
    public void MakePixelPerfect() { }
}
