/*
 * Makes an Animator idle state fire one of several configured triggers after a random delay, so an
 * idle character breaks into a random animation now and then. Trigger names are hashed once per
 * behaviour instance. Each state entry schedules a break time, and updates fire one trigger when
 * that time passes, then wait until the state is entered again.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;

namespace Common.Scripts.Animators
{
    class IdleStateRandom : StateMachineBehaviour
    {
        public float m_waitSeconds_Min = 2f;
        public float m_waitSeconds_Max = 8f;

        public List<string> m_ranTriggers = new List<string>();
        private List<int> m_breaks = null;

        /// <summary>
        /// Absolute Time.time at which the trigger fires: entry time plus one state length plus a
        /// random wait. For example, entering at 10s with a 1.5s state and a 4s wait gives 15.5s.
        /// </summary>
        private float m_nextBreak;
        private int m_lastIndex;

        private bool m_inited;
        /// <summary>
        /// Set once a trigger has fired, so updates fire only once per entry; OnStateEnter clears
        /// it.
        /// </summary>
        private bool m_waitExit;

        void init(Animator animator)
        {
            if (m_inited)
                return;

            m_inited = true;
            m_breaks = new List<int>();
            if (m_ranTriggers != null)
            {
                for (int i = 0; i < m_ranTriggers.Count; i++)
                {
                    if (!string.IsNullOrEmpty(m_ranTriggers[i]))
                        m_breaks.Add(Animator.StringToHash(m_ranTriggers[i]));
                }
            }
        }

        void update()
        {

        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            init(animator);

            m_waitExit = false;

            float seconds = Random.Range(m_waitSeconds_Min, m_waitSeconds_Max);
            m_nextBreak = Time.time + stateInfo.length + seconds;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!m_waitExit && m_nextBreak < Time.time)
            {
                m_waitExit = true;
                if (m_breaks.Count == 1)
                {
                    animator.SetTrigger(m_breaks[0]);
                }
                else if (m_breaks.Count > 1)
                {
                    // The integer Random.Range excludes its upper bound, so every trigger can be
                    // drawn. A repeat of the last index moves one forward, wrapping to 0.
                    int newIndex = Random.Range(0, m_breaks.Count);
                    if (m_lastIndex == newIndex)
                    {
                        newIndex++;
                        if (newIndex >= m_breaks.Count)
                            newIndex = 0;
                    }

                    m_lastIndex = newIndex;

                    animator.SetTrigger(m_breaks[newIndex]);
                }
            }
        }

    }
}
