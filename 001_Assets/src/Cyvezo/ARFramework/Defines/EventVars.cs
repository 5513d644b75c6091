namespace Cyvezo.ARFramework.Defines
{
    /// <summary>
    /// Event name strings; each value must stay unique because listeners match on the string.
    /// </summary>
    public static class EventVars
    {
        /// <summary>
        /// 上下分屏模式改变
        /// </summary>
        public const string SEPERATION_MODE = "EVENT_SEPERATION_MODE";

        /// <summary>
        /// 有Target被追踪识
        /// </summary>
        public const string TRACKING_FOUND = "EVT_TRACKING_FOUND";
        
        /// <summary>
        /// 有Target丢失
        /// </summary>
        public const string TRACKING_LOST = "EVT_TRACKING_LOST";
        
        /// <summary>
        /// 新加载的ar资源准备完毕
        /// </summary>
        public const string TRACKING_RESOURCE_READY = "EVT_TRACKING_RES_READY";

        /// <summary>
        /// 涂色相关
        /// </summary>
        public class Paint
        {
            /// <summary>
            /// 一个涂色目标完成状态改变
            /// </summary>
            public const string STATECHANGE = "EVT_PAINT_STATE_CHANGE";

        }
    }
}
