/*
 * Deactivates this GameObject once its particle effect has finished, or after a maximum wait.
 * Awake uses the assigned ParticleSystem, or the first one found among children. Enable starts the
 * system when it does not play on awake and sets the deadline. Each late update deactivates when
 * the system and its children are no longer alive or the deadline has passed.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Common.Scripts.SFX
{
    public class DeactiveOnParticleDie : MonoAbstract
    {
        public ParticleSystem m_particleSystem;

        /// <summary>
        /// 延时检查粒子系统是否停止
        /// </summary>
        public float delay = 1f;

        public float maxWaitSeconds = 50f;

        /// <summary>
        /// Deadline in real time, so it runs out even when time scale is paused or slowed. For
        /// example, enabling at 12s with the default 50 gives 62s.
        /// </summary>
        private float m_maxTime;

        protected override void onAwake()
        {
            base.onAwake();
            if (m_particleSystem == null)
            {
                m_particleSystem = GetComponentInChildren<ParticleSystem>();
                if (m_particleSystem == null)
                {
                    LogError("在该节点下未找到粒子系统,必须含有或指定ParticleSystem组件");
                    Deactive();
                    return;
                }
            }

            if (m_particleSystem.loop)
            {
                LogWarning("该粒子系统 {0} 是loop的，不会有IsAlive()==false的时候，就不会被Deactive，请检查",m_particleSystem.name);
            }
        }

        protected override void onEnable()
        {
            base.onEnable();
            m_maxTime = Time.realtimeSinceStartup + maxWaitSeconds;

            if(m_particleSystem != null)
            {
                // 用于播放某一帧
                if(!m_particleSystem.playOnAwake)
                    m_particleSystem.Play(true);
            }
        }

        protected override void onLateUpdate()
        {
            base.onLateUpdate();
            if(m_particleSystem == null)
            {
                Deactive();
                return;
            }

            if (!m_particleSystem.IsAlive(true))
            {
                Deactive();
                return;
            }

            if(Time.realtimeSinceStartup > m_maxTime)
            {
                Deactive();
            }
        }

        private void Deactive()
        {
            this.gameObject.SetActive(false);
        }

    }
}
