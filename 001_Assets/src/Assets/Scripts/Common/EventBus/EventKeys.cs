namespace Assets.Scripts.Common.EventBus
{
    /// <summary>
    /// EventDispatcher的事件名。追踪事件的值与TrackableEventHandlerAbstract触发的字符串相同。
    /// </summary>
    public static class EventKeys
    {
        /// <summary>识别到目标（参数：TrackableEventHandlerAbstract）</summary>
        public const string EVT_TRACKING_FOUND = "EVT_TRACKING_FOUND";
        /// <summary>目标丢失（参数：TrackableEventHandlerAbstract）</summary>
        public const string EVT_TRACKING_LOST = "EVT_TRACKING_LOST";
        /// <summary>目标的资源已就绪（参数：TrackableEventHandlerAbstract）</summary>
        public const string EVT_TRACKING_RES_READY = "EVT_TRACKING_RES_READY";

        /// <summary>显示等待用户说话的界面（无参数）</summary>
        public const string EVENT_WAITUSERVOICE_SHOW = "EVENT_WAITUSERVOICE_SHOW";
        /// <summary>隐藏等待用户说话的界面（无参数）</summary>
        public const string EVENT_WAITUSERVOICE_HIDE = "EVENT_WAITUSERVOICE_HIDE";
        /// <summary>显示"再听一次录音"的界面（参数：Action&lt;bool&gt;）</summary>
        public const string EVENT_LISTEN_RECORDED_VOICE_AGAIN_SHOW = "EVENT_LISTEN_RECORDED_VOICE_AGAIN_SHOW";
        /// <summary>贴纸录音已保存（参数：AudioClip）</summary>
        public const string EVENT_RECORD_ACCOMPLISHED = "EVENT_RECORD_ACCOMPLISHED";
    }
}
