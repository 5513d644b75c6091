/*
 * Storyboard step that waits. It adds up frame deltaTime and ends once the total exceeds Seconds.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 计时器
    /// </summary>
    public class Timer : Action
    {
        float _current = 0;

        /// <summary>
        /// 秒,这里指->计时器总秒数
        /// </summary>
        public float Seconds
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();

            // A replay, or a reset while it waits, counts from zero again.
            _current = 0;
        }

        protected override ActionStatus Behaviour()
        {
            _current += Time.deltaTime;
            // The first add happens in the update that begins the step. Example: Seconds 1 at 60
            // fps ends on about the 61st update, and Seconds 0 ends on the first update.
            return _current > Seconds ? ActionStatus.AS_END : ActionStatus.AS_RUNNING;
        }
    }
}
