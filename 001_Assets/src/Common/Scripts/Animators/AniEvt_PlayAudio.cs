/*
 * Plays an AudioSource when an animation event fires and stops it when the event stops, with
 * optional volume fades. The volume seen at awake is kept as the target level. Fades run as
 * coroutines, and each new fade first stops all coroutines on this component, so a fade-in and a
 * fade-out never run at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 播放声音
    /// </summary>
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/PlayAudio")]
    public class AniEvt_PlayAudio : AniEvtHandlerBase
    {
        /// <summary>
        /// 音频
        /// </summary>
        public AudioSource m_audio;
        /// <summary>
        /// Captured once in onAwake; fades go up to this value and down from it.
        /// </summary>
        private float m_originalVol;
        /// <summary>
        /// 渐入持续时间
        /// </summary>
        public float m_fadeInLength = 0.05f;
        /// <summary>
        /// 渐出持续时间
        /// </summary>
        public float m_fadeOutLength = 0.05f;

        protected override void onAwake()
        {
            base.onAwake();
            if (string.IsNullOrEmpty(m_stringParam))
            {
                if (m_audio != null)
                    m_stringParam = m_audio.name;
            }
            if (m_audio != null)
                m_originalVol = m_audio.volume;
        }

        protected sealed override void OnFire()
        {
            OnPlay();
        }

        protected override void OnStop()
        {
            if (!m_audio)
                return;
            // Fade lengths at or below 0.01 seconds are treated as no fade.
            if (m_fadeOutLength <= 0.01f)
            {
                m_audio.Stop();
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(FadeOutVolume());
            }
        }

        protected virtual void OnPlay()
        {
            if (!m_audio)
            {
                LogError("m_audio没有赋值");
                return;
            }

            if (!m_audio.gameObject.activeSelf)
                m_audio.gameObject.SetActive(true);

            // A source that is already playing is left alone, including one in the middle of a
            // fade-out, so firing then does not cancel that fade-out.
            if (m_audio.isPlaying == false)
            {
                if (m_fadeInLength <= 0.01f)
                {
                    m_audio.volume = m_originalVol;
                    m_audio.Play();
                }
                else
                {
                    StopAllCoroutines();
                    StartCoroutine(FadeInVolume());
                }
            }
        }

        IEnumerator FadeVolumeCoroutine(float from, float to, float fadeLength)
        {
            // Time resumes from where the current volume sits between from and to, so an
            // interrupted fade keeps its rate. For example, fading out from 1 to 0 with the volume
            // at 0.4 gives a factor of 0.6 and starts t at 60% of fadeLength.
            var factor = Mathf.InverseLerp(from, to, m_audio.volume);
            var t = fadeLength * factor;
            // The loop ends early if the source stops or its object is deactivated. On the last
            // pass the factor clamps to 1, so the volume lands exactly on the target.
            while (m_audio.gameObject.activeInHierarchy && m_audio.isPlaying && t <= fadeLength)
            {
                t += Time.deltaTime;
                factor = t / fadeLength;
                if (factor > 1.0f) factor = 1.0f;
                m_audio.volume = Mathf.Lerp(from, to, factor);
                yield return 1;
            }
        }

        private IEnumerator FadeInVolume()
        {
            m_audio.volume = 0;
            m_audio.Play();
            yield return StartCoroutine(FadeVolumeCoroutine(0f, m_originalVol, m_fadeInLength));
        }
        private IEnumerator FadeOutVolume()
        {
            yield return StartCoroutine(FadeVolumeCoroutine(m_originalVol, 0.0f, m_fadeOutLength));
            // This runs once the fade has finished or ended early.
            m_audio.Stop();
        }
    }
}
