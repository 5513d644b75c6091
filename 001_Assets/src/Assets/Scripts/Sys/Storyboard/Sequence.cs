/*
 * Parent step that runs its children one at a time in list order. Each update calls only the
 * current child and moves on when that child ends. The sequence ends once the index passes the
 * last child.
 */
using System;
using System.Linq;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard
{
    /// <summary>
    /// 顺序执行Action
    /// </summary>
    public class Sequence : ParentAction
    {
        private int _current = 0;

        public override void OnGotoChild(Action action)
        {
            // Setting the status back to ready makes the next OnUpdate begin the sequence again.
            Status = ActionStatus.AS_READY;
            int index = abl.IndexOf(action);
            // 默认重头开始播放
            _current = index = Math.Max(0, index);

            for (int i = _current; i < abl.Count; ++i)
            {
                Action ac = abl[i];
                ac.OnReset();
            }
        }

        public override void OnReset()
        {
            base.OnReset();
            _current = 0;
        }

        protected override ActionStatus Behaviour()
        {
            if (_current >= abl.Count)
            {
                return ActionStatus.AS_END;
            }
            if (abl[_current].OnUpdate() == ActionStatus.AS_END)
            {
                _current++;
            }

            // This returns running even when the last child has just ended, so the end is reported
            // on the next update. Example: two children that finish at once end the sequence on
            // the third update.
            return ActionStatus.AS_RUNNING;
        }

    }
}
