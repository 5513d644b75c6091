/*
 * Logs each animation clip of the Animator on this GameObject when it wakes, giving each clip's
 * name and instance id, then each event's function name, string parameter and time. It needs an
 * Animator with a controller assigned.
 */
using Cyvezo.Common;

namespace Assets.Scripts.Test
{
    public class CheckAnimationClip : MonoAbstract
    {
        protected override void onAwake()
        {
            base.onAwake();

            debug = true;

            var animator = GetComponent<UnityEngine.Animator>();
            var clips = animator.runtimeAnimatorController.animationClips;

            foreach (var clip in clips)
            {
                Log("clip:name={0},instanceId = {1}", clip.name, clip.GetInstanceID());

                foreach (var evt in clip.events)
                {
                    Log("evt: func = {0},str = {1},time = {2}", evt.functionName, evt.stringParameter, evt.time);
                }
            }
        }
    }
}
