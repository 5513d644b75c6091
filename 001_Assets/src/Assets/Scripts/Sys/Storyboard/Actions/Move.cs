/*
 * Storyboard step that walks an actor in a straight line toward Position at Speed units per second
 * and can also start an animation. OnBegin finds the object, fixes the direction and the target
 * facing once, and plays the animation. Each update then steps the position and eases the rotation
 * toward that facing until the actor is close enough to Position.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class Move : Action
    {
        private GameObject _go;

        /// <summary>
        /// Direction and facing are computed once at begin, so a Position changed afterwards is not
        /// followed.
        /// </summary>
        private Vector3 _direction;
        private Quaternion _rotation;

        /// <summary>
        /// 角色名（二维码事件id）
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        public Vector3 Position
        {
            get;
            set;
        }

        public string Animation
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
            _go = GameObject.Find(Name);
            if (_go == null)
            {
                CyvezoDebug.LogError("Move: can't find gameobject named: {0}", Name);
                return;
            }

            // If the actor already stands within the end radius, Behaviour ends the step on the
            // first update.
            _direction = (Position - _go.transform.position).normalized;            
            // The facing uses world up. A target higher or lower than the actor pitches it as well
            // as turning it.
            _rotation = Quaternion.LookRotation(_direction,Vector3.up);
            
            if (!string.IsNullOrEmpty(Animation))
            {
                GameObject actor = GetActor(Name);
                var animator = actor.GetComponentInChildren<Animator>();
                if (animator == null)
                {
                    CyvezoDebug.LogError("actor {0} Animator component is missing!", Name);
                    return;
                }
                animator.Play(Animation);
            }
        }

        protected override ActionStatus Behaviour()
        {
            if (_go == null)
            {
                return ActionStatus.AS_END;
            }
            _go.transform.position += _direction * Time.deltaTime * Speed;
            // Lerp with a fixed 0.1 covers a tenth of the remaining turn each frame, so the turn
            // rate depends on frame rate.
            _go.transform.rotation = Quaternion.Lerp(_go.transform.rotation, _rotation, 0.1f);

            // The step ends when the squared distance is below 0.8, which is within about 0.89
            // units. Steps are not clamped, so the actor stops somewhere inside that radius.
            // Example: at Speed 5 and 60 fps each frame moves about 0.083 units.
            return (_go.transform.position - Position).sqrMagnitude < 0.8f ? ActionStatus.AS_END : ActionStatus.AS_RUNNING;
        }
    }
}
