/*
 * Replays one legacy Animation clip on this object at random intervals. Awake turns off automatic
 * play and stops the animation. It then resolves the clip name, falling back to the default clip,
 * forces the clip to play once and records its length. Enable and each due update schedule the
 * next play as now plus that length plus a random wait, so a new play never starts before the
 * previous one would finish.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 用于Avatar每隔一段时间会随机动一下，指定随机动作，并指定两次播放的间隔
    /// </summary>
    [AddComponentMenu("Cyvezo/动画/随机间隔的播放动画")]
    public class PlayAnimation_RandomInterval : MonoAbstract
    {
        /// <summary>
        /// 为空则使用Animation的默认clip
        /// </summary>
        public string m_animationName = null;

        public float m_intervalMin = 1f;
        public float m_intervalMax = 5f;

        private Animation m_animation;

        private float m_nextTime;
        /// <summary>
        /// Clip length in seconds. It stays 0 when no playable clip was found, so the schedule then
        /// uses only the random wait.
        /// </summary>
        private float m_stateLength;

        protected override void onAwake()
        {
            base.onAwake();

            m_animation = GetComponent<Animation>();
            if (m_animation != null)
            {
                if (m_animation.playAutomatically)
                    m_animation.playAutomatically = false;

                // 动画节点先暂时进入IDle
                m_animation.Stop();

                if (string.IsNullOrEmpty(m_animationName))
                {
                    var clip = m_animation.clip;
                    if (clip != null)
                        m_animationName = clip.name;
                }

                AnimationClip clpPlay = m_animation.GetClip(m_animationName);
                if (clpPlay == null)
                {
                    LogError("不含有可播放的动画，动画名为{0}", !string.IsNullOrEmpty(m_animationName) ? m_animationName : "null");
                    return;
                }

                var state = m_animation[m_animationName];
                if (state.wrapMode != WrapMode.Once)
                {
                    // A looping clip would never end, so play-then-wait timing needs a single run.
                    state.wrapMode = WrapMode.Once;
                    LogWarning("随机间隔的播放动画，需要动画clip为Once的Wrapmode，已经程序设置为该模式");
                }

                m_stateLength = state.length;
            }
        }

        protected override void onEnable()
        {
            base.onEnable();

            float seconds = Random.Range(m_intervalMin, m_intervalMax);
            m_nextTime = Time.time + m_stateLength + seconds;
            Log("enable,下次播放时间="+ m_nextTime);
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            if (m_nextTime < Time.time)
            {
                Play();
                float seconds = Random.Range(m_intervalMin, m_intervalMax);
                m_nextTime = Time.time + m_stateLength + seconds;
                Log("Play,下次播放时间=" + m_nextTime);
            }

        }

        private void Play()
        {
            if (m_animation != null)
            {
                // StopAll halts every other animation on the component before this clip plays.
                m_animation.Play(m_animationName,PlayMode.StopAll); 
            }
        }
    }

}
