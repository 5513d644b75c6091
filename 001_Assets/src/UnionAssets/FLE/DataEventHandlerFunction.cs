/*
 * Event handler type that receives the CEvent being dispatched.
 */
namespace UnionAssets.FLE
{
    public delegate void DataEventHandlerFunction(CEvent e);
}
