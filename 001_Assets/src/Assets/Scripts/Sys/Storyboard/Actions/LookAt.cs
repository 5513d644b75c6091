/*
 * Storyboard step that, when it begins, turns the object named Name so its forward axis points at
 * the object named Point. It finishes on that same update.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 看向
    /// </summary>
    public class LookAt : Action
    {
        public string Name
        {
            get;
            set;
        }

        public string Point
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
                CyvezoDebug.LogError("can't find actor named {0}", Name);
                return;
            }

            GameObject target = GetActor(Point);
            if (target == null)
            {
                CyvezoDebug.LogError("can't find point named {0}", Point);
                return;
            }

            // Transform.LookAt rotates on all axes, so a target above or below the actor also
            // tilts it.
            src.transform.LookAt(target.transform.position);
        }
    }
}
