/*
 * Base for steps that own an ordered list of child steps. Subclasses decide in Behaviour how the
 * children are updated. A child can have only one parent, set when it is added. Resetting the
 * parent resets every child in order, so a whole subtree can replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard
{
    public abstract class ParentAction : Action
    {
        protected List<Action> abl = new List<Action>();
        public int ActionCount
        {
            get
            {
                return abl.Count;
            }
        }

        public virtual void AddChild(Action action)
        {
            if (action.Parent != null)
            {
                CyvezoDebug.LogError("this action already had a parent");
                return;
            }

            action.Parent = this;
            abl.Add(action);
        }

        public virtual void RemoveChild(Action action)
        {
            if (abl.Remove(action))
            {
                action.Parent = null;
            }
        }

        public virtual Action this[int index]
        {
            get 
            {
                // An index past the end returns null. A negative index goes on to the list, which
                // throws ArgumentOutOfRangeException.
                if (index >= abl.Count)
                {
                    return null;
                }
                return abl[index];
            }
        }

        /// <summary>
        /// Hook for jumping playback to a given child. The base does nothing.
        /// </summary>
        public virtual void OnGotoChild(Action action)
        {

        }

        public override void OnReset()
        {
            base.OnReset();
            for (int i = 0; i < abl.Count; ++i)
            {
                Action ac = abl[i];
                ac.OnReset();
            }
        }

    }
}
