/*
 * Storyboard step that, when it begins, plays an AudioSource from the storyboard's resources
 * through SoundManager and broadcasts Text with the story-telling event. Without WaitForEnd it
 * finishes on the same update. With it, the step stays running until the source stops playing.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 播放声音
    /// </summary>
    public class PlaySound : Action
    {
        private AudioSource _audio;

        /// <summary>
        /// 音效
        /// </summary>
        public string Sound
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
        /// 等待播放完成
        /// </summary>
        public bool WaitForEnd
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();

            _audio = GetResource<AudioSource>(Sound);
            Singleton<SoundManager>.Instance.Play(_audio);

            EventDispatcher.TriggerEvent("EVENT_TELL_STORY", Text);
        }

        protected override ActionStatus Behaviour()
        {
            // isPlaying turns false when the clip finishes or when anything stops the source, and
            // either one ends the wait.
            Status = WaitForEnd ? ((_audio == null || !_audio.isPlaying) ? ActionStatus.AS_END : ActionStatus.AS_RUNNING) : ActionStatus.AS_END;

            return Status;
        }
    }
}
