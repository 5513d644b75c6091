/*
 * Storyboard step that raises the event named Event, with Param as its string argument, when it
 * begins. The base default then ends it on that same update.
 */
using System;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 发送事件
    /// </summary>
    public class SendEvent : Action
    {
        public string Event
        {
            get;
            set;
        }

        public string Param
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();
            EventDispatcher.TriggerEvent<string>(Event, Param);
        }
    }
}
