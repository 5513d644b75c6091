/*
 * Second loading screen whose panel alpha is driven by one NGUI tween from 0 to 1. FadeIn plays it
 * forward and then shows the animated and full targets, and FadeOut hides the animated target and
 * plays the tween backward. Progress is shown by moving an animated object along local y from
 * m_ani_y_from toward m_ani_y_to. SetProgress only sets a target, and onUpdate steps toward it
 * each frame at m_progressSpeed units per second. Call ResetView before a new load so the object
 * and the target start at the beginning.
 */
using Assets.Scripts.UI;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.UI.LoadingScreen
{
    public class LoadingScreenView2 : UIPanelMonoAbstract
    {
        public float m_FadeLength = 2.0f;

        public float m_progressSpeed = 1f;
        
        public float m_ani_y_from;

        public float m_ani_y_to = 10.0f;

        public GameObject m_animationTarget;
        
        public GameObject m_fullTarget;

        public UITweener.Method m_FadeInMethod;

        public UITweener.Method m_FadeOutMethod;

        public UILabel m_tipsLabel;

        private TweenAlpha m_tweener;

        /// <summary>
        /// Local y that onUpdate moves toward. It is set by SetProgress and by ResetView.
        /// </summary>
        private float m_targetY;

        protected override void onAwake()
        {
            base.onAwake();
            // The duration is set once here from m_FadeLength, so later changes to m_FadeLength do
            // not reach the tween.
            this.m_tweener = TweenAlpha.Begin(base.gameObject, m_FadeLength, 1f);
            this.m_tweener.enabled = false;
            this.m_tweener.from = 0f;
            this.m_tweener.to = 1f;
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            if (m_animationTarget != null)
            {
                float y = m_animationTarget.transform.localPosition.y;
                // Each frame y grows by speed times frame time and is clamped at the target. For
                // example, speed 1 at 60 fps adds about 0.017 per frame.
                if(!Mathf.Approximately(y, m_targetY))
                {
                    float delta = m_progressSpeed * Time.deltaTime;
                    y += delta;
                    if(y > m_targetY)
                    {
                        y = m_targetY;
                    }
                    m_animationTarget.transform.SetLocalPosY(y);
                }
            }
        }

        public float GetLeftProgress()
        {
            // Remaining distance as a share of the full range. With y 2, target 5 and a range of 0
            // to 10, this gives 0.3.
            return Mathf.Abs((m_animationTarget.transform.localPosition.y - m_targetY) / (m_ani_y_from - m_ani_y_to));
        }

        public void StopFading()
        {
            this.m_tweener.enabled = false;
        }

        public void FadeOut(Color color, Action onComplete)
        {
            Show(true);
            this.m_tweener.enabled = false;

            if(m_animationTarget != null)
            {
                m_animationTarget.SetActive(false);
            }

            this.m_tweener.method = m_FadeInMethod;
            EventDelegate onFinished = new EventDelegate(onComplete.Invoke);
            onFinished.oneShot = true;
            this.m_tweener.SetOnFinished(onFinished);
            // Reversing the 0 to 1 tween takes alpha back down to 0.
            this.m_tweener.PlayReverse();
        }

        public void FadeIn(Color color, Action onComplete)
        {
            Show(true);
            this.m_tweener.enabled = false;
            
            this.m_tweener.method = m_FadeOutMethod;
            EventDelegate onFinished = new EventDelegate(()=> 
            {
                if (m_animationTarget != null)
                {
                    m_animationTarget.SetActive(true);
                }
                if (m_fullTarget != null)
                {
                    m_fullTarget.SetActive(true);
                }
                onComplete();
            });
            onFinished.oneShot = true;
            this.m_tweener.SetOnFinished(onFinished);
            this.m_tweener.PlayForward();
        }

        public void ResetView()
        {
            if (m_animationTarget != null)
            {
                m_animationTarget.transform.SetLocalPosY(m_ani_y_from);
                m_animationTarget.SetActive(false);
            }
            m_targetY = m_ani_y_from;

            if(m_fullTarget != null)
            {
                m_fullTarget.SetActive(false);
            }
        }

        public float SetProgress(float progress)
        {
            if (m_animationTarget != null)
            {
                // Maps progress to a y position. With from 0 and to 10, progress 0.5 gives 5.
                m_targetY = Mathf.Lerp(m_ani_y_from, m_ani_y_to, progress);
                // Returns the seconds still needed at the current speed. For example, moving from
                // y 2 to 5 at speed 1 gives 3.
                return Mathf.Abs(m_animationTarget.transform.localPosition.y - m_targetY) / m_progressSpeed;
            }
            return 0f;
        }

        public void SetTips(string tips)
        {
            this.m_tipsLabel.text = tips;
        }
    }
}
