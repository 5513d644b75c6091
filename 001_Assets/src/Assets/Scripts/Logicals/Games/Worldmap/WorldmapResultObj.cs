using Cyvezo.ARFramework;

namespace Assets.Scripts.Logicals.Games.Worldmap
{
    /// <summary>
    /// 结果表现，标记出此物体上需要被缓存的字段
    /// </summary>
    public class WorldmapResultObj : TrackableResultObject
    {
    }
}
