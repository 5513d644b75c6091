// Stand-in for NGUI's UILabel (NGUI is not available here): a text widget that keeps its text and
// overflow mode; nothing is drawn or measured.
public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public string text = "";
    public Overflow overflowMethod = Overflow.ShrinkContent;
}
