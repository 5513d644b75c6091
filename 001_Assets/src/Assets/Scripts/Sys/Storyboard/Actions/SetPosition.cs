/*
 * Storyboard step that, when it begins, places the named actor at a world Position and sets its
 * orientation from Rotation in Euler degrees. It finishes on the same update.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class SetPosition : Action
    {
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

        public Vector3 Rotation
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();

            GameObject go = GetActor(Name);
            if (go == null)
            {
                CyvezoDebug.LogError("can't find actor by name {0}", Name);
                return;
            }

            go.transform.position = Position;
            // The rotation is absolute and replaces the actor's facing. Quaternion.Euler applies
            // the z angle, then x, then y.
            go.transform.rotation = Quaternion.Euler(Rotation);
        }
    }
}
