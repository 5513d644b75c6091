/*
 * Base component that watches animation events from an Animator or legacy Animation object and
 * calls OnFire when an event's string parameter equals m_stringParam. onAwake finds the event
 * source and fetches its AnimationEventListener. onEnable and onDisable register and unregister
 * onEvt with that listener: per clip when m_aniClipName is set, globally otherwise. After a match,
 * onEvt picks an interrupt checker for the event's kind and onUpdate polls it each frame. When the
 * checker reports that the animation left its state, Interrupt calls OnStop if
 * m_stopWhenAnimationInterrupt is true.
 */
using UnityEngine;
using System;
using Cyvezo.Common;
using Cyvezo.Common.Scripts;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 动画事件处理器抽象类
    /// </summary>
    public abstract class AniEvtHandlerBase : MonoAbstract
    {
        /// <summary>
        /// When left null, onAwake fills it with the first object, this one or a child, that has an
        /// Animator, or failing that an Animation.
        /// </summary>
        public GameObject m_aniEventSource = null;
        public string m_aniClipName = null;
        public string m_stringParam = null;
        /// <summary>
        /// Gates only whether Interrupt forwards to OnStop; interrupt detection in onUpdate runs
        /// either way.
        /// </summary>
        public bool m_stopWhenAnimationInterrupt = true;
        AnimationEventListener m_ael = null;

        /// <summary>
        /// Set by a matching event and cleared once an interrupt or a normal ClampForever finish is
        /// seen; while false, onUpdate skips the check.
        /// </summary>
        bool m_targetAnimRunning = false;
        private delegate bool CheckDelegate();
        /// <summary>
        /// Assigned by onEvt according to whether the event came from a legacy Animation or an
        /// Animator.
        /// </summary>
        CheckDelegate m_checkInterruptHandler = null;

        AnimationState m_animState = null;
        Animator m_animator = null;
        /// <summary>
        /// Snapshot of the Animator state that fired the event; AnimatorCheckInterrupt compares its
        /// fullPathHash with the live layer 0 state.
        /// </summary>
        AnimatorStateInfo m_evtStateInfo;

        protected abstract void OnFire();

        #region unity function
        protected override void onAwake()
        {
            base.onAwake();
            if (m_aniEventSource == null)
            {
                var ator = GetComponentInChildren<Animator>();
                if (ator != null)
                {
                    m_aniEventSource = ator.gameObject;
                    m_animator = ator;
                }
                else
                {
                    // Legacy Animation path: m_animator stays null here, and only the legacy
                    // checker is used for its events.
                    var ani = GetComponentInChildren<Animation>();
                    if (ani != null)
                    {
                        m_aniEventSource = ani.gameObject;
                    }
                }
                if (m_aniEventSource == null)
                {
                    LogError("没有设置动画事件来源的go，同时也没有在子节点上找到Animator或Animation组件");
                    this.enabled = false;
                    return;
                }
            }
            else
            {
                // An explicitly assigned source must carry an Animator on itself or a child; a
                // source with only a legacy Animation is rejected on this path.
                m_animator = m_aniEventSource.GetComponentInChildren<Animator>();
                if (m_animator == null)
                {
                    LogError("指定的m_aniEventSource及其孩子上，没有Animator组件");
                    this.enabled = false;
                    return;
                }
            }
            m_ael = AnimationEventListener.Get(m_aniEventSource);
        }

        protected override void onEnable()
        {
            base.onEnable();
            if (m_ael != null)
            {
                // onDisable applies the same null-or-empty test, so the unregister call mirrors
                // whichever registration was made here.
                if (string.IsNullOrEmpty(m_aniClipName))
                {
                    m_ael.RegGlobalHandler(onEvt);
                }
                else
                {
                    m_ael.RegHandler(m_aniClipName, onEvt);
                }
            }
        }

        protected override void onDisable()
        {
            base.onDisable();
            if (m_ael != null)
            {
                if (string.IsNullOrEmpty(m_aniClipName))
                {
                    m_ael.UnregGlobalHandler(onEvt);
                }
                else
                {
                    m_ael.UnregHandler(m_aniClipName, onEvt);
                }
            }
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            // The flag is tested first, so the checker delegate is only called after a matching
            // event has armed tracking.
            if (m_targetAnimRunning && m_checkInterruptHandler())
            {
                m_targetAnimRunning = false;
                Interrupt();
                return;
            }
        }

        #endregion

        private void onEvt(AnimationEvent evt)
        {
            // Events with any other string parameter are ignored; a repeated match re-arms
            // tracking with the newer event's state.
            if (evt.stringParameter.Equals(m_stringParam))
            {
                m_targetAnimRunning = true;
                if (evt.isFiredByLegacy)
                {
                    m_animState = evt.animationState;
                    m_checkInterruptHandler = LegacyCheckInterrupt;
                }
                else if (evt.isFiredByAnimator)
                {
                    m_checkInterruptHandler = AnimatorCheckInterrupt;
                    m_evtStateInfo = evt.animatorStateInfo;
                }
                OnFire();
            }
        }

        public void Interrupt()
        {
            if (m_stopWhenAnimationInterrupt)
            {
                OnStop();
            }
        }

        protected virtual void OnStop()
        {

        }

        private bool LegacyCheckInterrupt()
        {
            if (m_animState == null)
            {
                return true;
            }
            WrapMode wm = m_animState.wrapMode;
            // A ClampForever clip past its length is holding its last frame, which counts as a
            // normal finish: tracking stops without calling Interrupt.
            if (wm == WrapMode.ClampForever && m_animState.time > m_animState.length)
            {
                m_targetAnimRunning = false;
                return false;
            }
            // Otherwise the clip counts as interrupted once its state has been disabled.
            return !m_animState.enabled;
        }

        private bool AnimatorCheckInterrupt()
        {
            if (m_animator == null)
            {
                return true;
            }
            AnimatorStateInfo curInfo = m_animator.GetCurrentAnimatorStateInfo(0);
            // Layer 0 only. Example: the event fired in state A. Current B with no transition
            // means interrupt, and current B transitioning into A does not. Current A with no
            // transition is not an interrupt, while current A transitioning into B is.
            if (curInfo.fullPathHash != m_evtStateInfo.fullPathHash)
            {
                if (m_animator.IsInTransition(0))
                {
                    AnimatorStateInfo info = m_animator.GetNextAnimatorStateInfo(0);
                    return (info.fullPathHash != m_evtStateInfo.fullPathHash);
                }
                return true;
            }
            else
            {
                if (m_animator.IsInTransition(0))
                {
                    AnimatorStateInfo info = m_animator.GetNextAnimatorStateInfo(0);
                    return (info.fullPathHash != m_evtStateInfo.fullPathHash);
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
