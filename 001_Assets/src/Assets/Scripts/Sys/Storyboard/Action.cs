/*
 * Base class for storyboard steps. A parent, or the storyboard, calls OnUpdate once per frame, and
 * OnUpdate drives the life cycle. The first call from AS_READY runs Begin, which calls the OnBegin
 * hook and then marks the step running. Behaviour then decides each frame whether the step keeps
 * running. When it returns AS_END, the OEnd hook runs once. Later calls return AS_END without
 * doing work until OnReset sets the status back to AS_READY. Init must run first, because it
 * attaches the storyboard used for resource lookups.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard
{
    public class Action
    {

        protected T GetResource<T>(string name) where T : Component
        {
            // Reads through Container, so Init must have been called before this.
            return Container.GetResource<T>(name);
        }

        protected GameObject GetActor(string name)
        {
            // GameObject.Find matches active scene objects by name. When nothing matches it logs
            // and returns null, so callers must check the result.
            GameObject ret = GameObject.Find(name);
            if (ret == null)
            {
                CyvezoDebug.LogError("can't find actor by name {0}", name);
            }
            return ret;
        }

        public string Tag
        {
            get;
            set;
        }

        /// <summary>
        /// 执行状态
        /// </summary>
        public ActionStatus Status {
            get;
            protected set;
        }

        public ParentAction Parent
        {
            get;
            set;
        }

        public Storyboard Container
        {
            get;
            private set;
        }

        protected void Begin()
        {
            Status = ActionStatus.AS_BEGIN;
            OnBegin();
            Status = ActionStatus.AS_RUNNING;
        }

        protected void End()
        {
            Status = ActionStatus.AS_END;
            OEnd();
        }

        public ActionStatus OnUpdate()
        {
            if(Status == ActionStatus.AS_END)
            {
                return ActionStatus.AS_END;
            }

            // The first update both begins the step and runs one Behaviour step in the same frame.
            // For example, a Timer adds its first deltaTime at once.
            if (Status == ActionStatus.AS_READY)
            {
                Begin();
            }
            // Behaviour's return value overwrites Status every frame. A subclass that sets Status
            // elsewhere must return Status from Behaviour to keep that value.
            Status = Behaviour();

            if (Status == ActionStatus.AS_END)
            {
                End();
            }

            return Status;
        }

        public void Init(Storyboard storyboard)
        {
            Container = storyboard;
            OnInit();
        }

        public virtual void OnInit()
        {

        }

        public virtual void OnReset()
        {
            // Only the status is cleared here. Subclasses reset their own counters.
            Status = ActionStatus.AS_READY;
        }

        protected virtual void OnBegin()
        {
        }

        protected virtual void OEnd()
        {

        }

        protected virtual ActionStatus Behaviour()
        {
            // This default ends the step on its first update, so steps whose work is all in
            // OnBegin finish in one frame.
            return ActionStatus.AS_END;
        }
    }
}
