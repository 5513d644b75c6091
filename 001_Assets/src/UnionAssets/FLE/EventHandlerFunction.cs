/*
 * Event handler type that takes no arguments and returns nothing.
 */
namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();
}
