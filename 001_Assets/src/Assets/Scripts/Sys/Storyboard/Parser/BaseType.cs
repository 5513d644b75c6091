/*
 * A TypeParse subclass whose Parse returns null for any input string.
 */
namespace Assets.Scripts.Sys.Storyboard.Parser
{
    public class BaseType : TypeParse
    {
        public override object Parse(string value)
        {
            return null;
        }
    }
}
