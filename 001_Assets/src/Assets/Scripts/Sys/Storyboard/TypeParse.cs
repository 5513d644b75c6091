/*
 * Abstract contract for parsing a string into an object.
 */
namespace Assets.Scripts.Sys.Storyboard
{
    public abstract class TypeParse
    {
        public abstract object Parse(string value);
    }
}
