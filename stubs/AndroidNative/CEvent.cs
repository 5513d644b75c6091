// Stand-in for the native plug-ins' UnionAssets.FLE.CEvent event object: only named as the parameter type of the
// project's DataEventHandlerFunction delegate (001_Assets/src/UnionAssets/FLE), so it has no members.
namespace UnionAssets.FLE
{
    public class CEvent { }
}
