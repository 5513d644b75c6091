/*
 * Parent step that updates every unfinished child each frame and ends once all of them have ended.
 * Finished children are skipped by their status, so each finish is counted once, and the parent
 * ends in the update where its last child finishes.
 */
using System;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard
{
    public class Parallel : ParentAction
    {
        protected int _endCount = 0;

        protected override ActionStatus Behaviour()
        {
            for (int i = 0; i < abl.Count; ++i)
            {
                Action ac = abl[i];
                if (ac.Status == ActionStatus.AS_END)
                {
                    continue;
                }
                if (ac.OnUpdate() == ActionStatus.AS_END)
                {
                    _endCount++;
                }
            }

            // An empty Parallel ends on its first update, since 0 equals 0.
            return _endCount == abl.Count ? ActionStatus.AS_END : ActionStatus.AS_RUNNING;
        }

        public override void OnGotoChild(Action action)
        {
            // Jumping is refused here. The call only logs.
            CyvezoDebug.LogError("Goto command not supported");
        }

        public override void OnReset()
        {
            base.OnReset();
            // The counter is cleared along with the children so that a replay counts again from
            // zero.
            _endCount = 0;
        }
    }
}
