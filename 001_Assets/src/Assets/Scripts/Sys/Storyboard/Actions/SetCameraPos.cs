/*
 * Goto child that places the main camera at the reference object's local position and raises the
 * section-change-end event. Listeners react as if a camera move had just finished. All of this
 * happens in one OnGoto call.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class SetCameraPos : GotoAction
    {

        public string RefPosition
        {
            get;
            set;
        }

        public override ActionStatus OnGoto()
        {
            GameObject target = GetActor(RefPosition);
            // Local position is copied to local position, so the camera lands on the reference in
            // world space only when both share the same parent space.
            if (target != null)
            {
                Camera.main.transform.localPosition = target.transform.localPosition;
            }

            EventDispatcher.TriggerEvent("Paint_STORYMODE_SECTION_CHANGEEND");

            return ActionStatus.AS_END;
        }
    }
}
