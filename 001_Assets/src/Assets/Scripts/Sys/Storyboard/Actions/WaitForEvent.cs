/*
 * Storyboard step that stays running until the named event fires. It subscribes in OnInit, but
 * OnEvent acts only while the status is running, so events that fire before the step begins are
 * ignored. The event sets Status to end, Behaviour returns that value, and OEnd unsubscribes.
 */
using System;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class WaitForEvent : Action
    {      
        public string Event
        {
            get;
            set;
        }

        public override void OnInit()
        {
            base.OnInit();
            EventDispatcher.AddEventListener(Event, OnEvent);
        }

        protected override void OnBegin()
        {
            base.OnBegin();
            Status = ActionStatus.AS_RUNNING;
        }

        protected override void OEnd()
        {
            base.OEnd();
            EventDispatcher.RemoveEventListener(Event, OnEvent);
        }

        private void OnEvent()
        {
            if (Status == ActionStatus.AS_RUNNING)
            {
                Status = ActionStatus.AS_END;
            }
        }

        protected override ActionStatus Behaviour()
        {
            // Returning Status keeps the value that OnEvent set. A constant here would overwrite
            // it in OnUpdate.
            return Status;
        }
    }
}
