/// <summary>
/// A storyboard step whose begin hook only calls the base, so it ends on its first update.
/// </summary>
public class Goto : Assets.Scripts.Sys.Storyboard.Action
{
    protected override void OnBegin()
    {
        base.OnBegin();
    }
}
