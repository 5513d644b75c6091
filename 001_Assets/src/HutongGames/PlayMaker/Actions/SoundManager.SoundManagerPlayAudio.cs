/*
 * PlayMaker action that plays an AudioSource on its target object through the SoundManager
 * singleton when the state is entered.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Cyvezo.Common;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    ///  使用SoundManager播放一个AudioSource
    /// </summary>
    [ActionCategory(ActionCategory.Audio)]
    [Tooltip("使用SoundManager播放一个AudioSource")]
    public class SoundManagerPlayAudio : ComponentAction<AudioSource>
    {
        [RequiredField]
        [CheckForComponent(typeof(AudioSource))]
        [Tooltip("目标对象")]
        public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            Play();
        }

        void Play()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // The action finishes without playing when no SoundManager exists or UpdateCache
            // cannot cache an AudioSource from the target; otherwise it plays the cached audio.
            if (!Singleton<Assets.Scripts.Sys.SoundManager>.HasInstance || !UpdateCache(go))
            {
                Finish();
                return;
            }

            Singleton<Assets.Scripts.Sys.SoundManager>.Instance.Play(audio);
        }

    }
}
