/*
 * Parent step that runs its GotoAction children one after another while bGoto is set. Each update
 * it calls OnGoto on the current child and moves to the next one when that child returns AS_END.
 * When the flag is false or all children are done, it clears the flag, rewinds to the first child
 * and ends. Children live in their own list, so the base indexer, ActionCount and OnReset do not
 * see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class GotoFlag : ParentAction
    {
        public bool bGoto
        {
            get;
            set;
        }

        int _current = 0;

        /// <summary>
        /// 循环体
        /// </summary>
        List<GotoAction> _actions = new List<GotoAction>();

        public override void AddChild(Action action)
        {
            if (action.Parent != null)
            {
                CyvezoDebug.LogError("this action already had a parent");
                return;
            }

            // Only GotoAction children are accepted, because they are driven through OnGoto rather
            // than OnUpdate.
            if (!(action is GotoAction))
            {
                CyvezoDebug.LogError("thi action must inherit GotoAction");
                return;
            }

            action.Parent = this;
            _actions.Add(action as GotoAction);
        }

        protected override ActionStatus Behaviour()
        {
            // With bGoto false the step ends on its first update without touching any child.
            if (!bGoto || _current >= _actions.Count)
            {
                bGoto = false;
                _current = 0;
                return ActionStatus.AS_END;
            }

            // Only one child is called per update. Example: three children that finish at once
            // take three updates to run, and a fourth update ends the parent.
            if (_actions[_current].OnGoto() == ActionStatus.AS_END)
            {
                _current++;
            }

            return ActionStatus.AS_RUNNING;
        }


    }
}
