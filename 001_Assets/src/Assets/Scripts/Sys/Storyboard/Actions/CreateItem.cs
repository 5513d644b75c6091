/*
 * Storyboard step that loads a prefab from Resources by Name, instantiates it at Position, and
 * finishes in the same update.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class CreateItem : Action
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

        protected override ActionStatus Behaviour()
        {
            // Name is a Resources path. The load and instantiate run on every pass, so a step that
            // is reset and replayed creates another copy.
            GameObject go = Resources.Load<GameObject>(Name);
            if (go == null)
            {
                CyvezoDebug.LogError("can't create item named {0}", Name);
                return ActionStatus.AS_END;
            }
            go = GameObject.Instantiate(go) as GameObject;
            go.transform.position = Position;

            return ActionStatus.AS_END;
        }
    }
}
