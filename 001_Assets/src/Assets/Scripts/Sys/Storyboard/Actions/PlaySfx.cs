/*
 * An empty internal class. It does not derive from Action, so it is not a storyboard step.
 */
namespace Assets.Scripts.Sys.Storyboard.Actions
{
    class PlaySfx
    {
        
    }
}
