/*
 * Storyboard step that starts the named animation state on the first Animator found under the
 * actor when it begins. Without WaitForEnd it ends at once. With it, the step stays running until
 * the current state on layer 0 has played through once.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class PlayAnimation : Action
    {
        private Animator _animator;

        private int _beginFrame;

        public string Name
        {
            get;
            set;
        }

        public string Animation
        {
            get;
            set;
        }

        public Vector3 Position
        {
            get;
            set;
        }

        public bool WaitForEnd
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();

            GameObject src = GetActor(Name);
            if (src == null)
            {
                _animator = null;
                CyvezoDebug.LogError("actor {0} is missing!", Name);
                return;
            }


            // GetComponentInChildren checks the actor itself and then its descendants, and takes
            // the first Animator it finds.
            _animator = src.GetComponentInChildren<Animator>();
            if (_animator == null)
            {
                CyvezoDebug.LogError("actor {0} Animator component is missing!", Name);
                return;
            }
            _animator.Play(Animation);
            _beginFrame = Time.frameCount;
        }

        protected override ActionStatus Behaviour()
        {
            if (WaitForEnd && _animator != null)
            {
                // normalizedTime counts loops: 1.0 marks the end of the first pass, so a looping
                // state ends this step after one loop. Play takes effect at the Animator's next
                // update, so the begin frame, which still reads the state playing before, is skipped.
                if (Time.frameCount == _beginFrame)
                {
                    return ActionStatus.AS_RUNNING;
                }
                return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0 ? ActionStatus.AS_END : ActionStatus.AS_RUNNING;
            }
            else
            {
                return ActionStatus.AS_END;
            }
        }
    }
}
