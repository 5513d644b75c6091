/*
 * Goto child that moves each actor in Names to the world position of the reference object at the
 * same index in RefPositions. It finishes in a single OnGoto call.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class ResetPosition : GotoAction
    {
        public string[] Names
        {
            get;
            set;
        }

        public string[] RefPositions
        {
            get;
            set;
        }

        public override ActionStatus OnGoto()
        {
            // Actors and references are paired by index, so the arrays must be the same length. On
            // a mismatch, nothing moves.
            if (Names.Length != RefPositions.Length)
            {
                CyvezoDebug.LogError("Names and RefPositions length must be the same");
                return ActionStatus.AS_END;
            }

            for (int i = 0; i < Names.Length; ++i)
            {
                GameObject src = GetActor(Names[i]);
                GameObject target = GetActor(RefPositions[i]);
                if (src == null || target == null)
                {
                    // A missing actor or reference stops the loop. Pairs before it have already
                    // moved and pairs after it stay put. Example: if pair 1 of 3 is missing, only
                    // pair 0 moves.
                    return ActionStatus.AS_END;
                }

                // Only the position is copied. Rotation stays as it was.
                src.transform.position = target.transform.position;
            }

            return ActionStatus.AS_END;
        }
    }
}
