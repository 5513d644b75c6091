/*
 * Storyboard step that slides the main camera's local position toward Position at Speed units per
 * second, along a direction fixed at begin. It raises the section-change-start event when it
 * begins and the section-change-end event when it arrives, so listeners can bracket the move.
 */
using System;
using UnityEngine;
using Cyvezo.Common;


namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 摄像机移动
    /// </summary>
    public class MoveCamera : Action
    {
        private Vector3 _direction;

        /// <summary>
        /// 摄像机位置
        /// </summary>
        public Vector3 Position
        {
            get;
            set;
        }

        public float Speed
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();
         
            if (Camera.main == null)
            {
                CyvezoDebug.LogError("can't find camera");
                return;
            }

            // localPosition is used, so Position is given in the camera parent's space.
            _direction = (Position - Camera.main.transform.localPosition).normalized;

            EventDispatcher.TriggerEvent("Paint_STORYMODE_SECTION_CHANGESTART");
        }

        protected override void OEnd()
        {
            base.OEnd();
            EventDispatcher.TriggerEvent("Paint_STORYMODE_SECTION_CHANGEEND");
        }

        protected override ActionStatus Behaviour()
        {            
            if (Camera.main == null)
            {
                return ActionStatus.AS_END;
            }

            Camera.main.transform.localPosition += _direction * Time.deltaTime * Speed;

            // Same end test as Move: a squared distance under 0.8, about 0.89 units, so the camera
            // stops near Position rather than exactly on it.
            return (Camera.main.transform.localPosition - Position).sqrMagnitude < 0.8f ? ActionStatus.AS_END : ActionStatus.AS_RUNNING;
        }
    }
}
