/*
 * Storyboard step for a spoken line. When it begins, it cross-fades the actor's Animator into
 * Animation and plays the Sound resource through SoundManager. With WaitForEnd it stays running
 * until that source stops playing. Otherwise it ends on the same update.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 播放动作及声音，并等待声音播放完成
    /// </summary>
    public class Talk : Action
    {
        /// <summary>
        /// 角色名
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 播放动作
        /// </summary>
        public string Animation
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// 音效
        /// </summary>
        public string Sound
        {
            get;
            set;
        }

        /// <summary>
        /// 等待播放完成
        /// </summary>
        public bool WaitForEnd
        {
            get;
            set;
        }

        AudioSource _audio;

        protected override void OnBegin()
        {
            base.OnBegin();

            _audio = null;
            GameObject src = GetActor(Name);
            if (src == null)
            {
                CyvezoDebug.LogError("actor {0} is missing!", Name);
                return;
            }
            // The first Animator on the actor or its descendants is used.
            Animator anim = src.GetComponentInChildren<Animator>();
            if (anim == null)
            {
                CyvezoDebug.LogError("actor {0} Animator component is missing!", Name);
            }
            else
            {
                // CrossFade's 0.1 is a fraction of the state's length, not seconds, so the blend is
                // softer than the immediate switch Play makes in Move and PlayAnimation.
                anim.CrossFade(Animation, 0.1f);
            }

            _audio = GetResource<AudioSource>(Sound);
            Singleton<SoundManager>.Instance.Play(_audio);
        }

        protected override ActionStatus Behaviour()
        {
            // The wait ends when the clip finishes or when anything stops the source.
            return WaitForEnd ? ((_audio == null || !_audio.isPlaying) ? ActionStatus.AS_END : ActionStatus.AS_RUNNING) : ActionStatus.AS_END;
        }
    }
}
