/*
 * Loading screen panel that shows a background picture, a foreground picture, a tips text, a
 * slider caption and a progress bar, and fades the whole panel with one reusable NGUI alpha tween.
 * FadeIn tweens panel alpha from 1 to 0 and FadeOut from 0 to 1, each with its own inspector
 * duration and easing, and each calls the caller's callback once when it ends. SetData fills in
 * the pictures and texts, while SetProgress and SetTips update them during loading.
 */
using Assets.Scripts.UI;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.UI.LoadingScreen
{
    public class LoadingScreenView : UIPanelMonoAbstract
    {
        /// <summary>
        /// Seconds taken by FadeIn. It is copied into the tween on every call, so a change applies
        /// to the next fade.
        /// </summary>
        public float m_FadeInSec = 1.0f;

        public float m_FadeOutSec = 1.0f;

        public UITexture m_bgTexture;

        public UITexture m_picTexture;

        public UILabel m_tipsLabel;
        public UIProgressBar m_tipsProgressBar;
        public UILabel m_sliderTipsLabel;

        public Color m_FadeInColor;
        public UITweener.Method m_FadeInMethod;

        public Color m_FadeOutColor;
        public UITweener.Method m_FadeOutMethod;

        /// <summary>
        /// Single tween shared by both fades. Each fade reconfigures it, so starting one fade
        /// replaces any fade still running.
        /// </summary>
        private TweenAlpha m_tweener;

        protected override void onAwake()
        {
            base.onAwake();
            // Begin attaches or reuses a TweenAlpha on this object and starts it. Disabling it at
            // once keeps it idle until a fade is requested.
            this.m_tweener = TweenAlpha.Begin(base.gameObject, 1f, 1f);
            this.m_tweener.enabled = false;
        }

        public void StopFading()
        {
            this.m_tweener.enabled = false;
        }

        public void FadeIn(Color color, Action onComplete)
        {
            Show(true);
            this.m_tweener.enabled = false;
            Color newFromColor = color;
            newFromColor.a = 1f;
            Color newToColor = color;
            newToColor.a = 0f;
            this.m_tweener.from = 1f;
            this.m_tweener.to = 0f;
            this.m_tweener.duration = m_FadeInSec;
            this.m_tweener.method = m_FadeInMethod;
            // Rewinds the tween so it plays the full 1 to 0 range, even if it last stopped midway.
            this.m_tweener.ResetToBeginning();
            // onComplete must not be null, because its Invoke is bound here. oneShot makes NGUI
            // drop the delegate after it first fires.
            EventDelegate onFinished = new EventDelegate(onComplete.Invoke);
            onFinished.oneShot = true;
            this.m_tweener.SetOnFinished(onFinished);
            this.m_tweener.PlayForward();
        }

        public void FadeOut(Color color, Action onComplete)
        {
            Show(true);
            this.m_tweener.enabled = false;
            Color newFromColor = color;
            newFromColor.a = 0f;
            Color newToColor = color;
            newToColor.a = 1f;
            this.m_tweener.from = 0f;
            this.m_tweener.to = 1f;
            this.m_tweener.duration = m_FadeOutSec;
            this.m_tweener.method = m_FadeOutMethod;
            this.m_tweener.ResetToBeginning();
            EventDelegate onFinished = new EventDelegate(onComplete.Invoke);
            onFinished.oneShot = true;
            this.m_tweener.SetOnFinished(onFinished);
            this.m_tweener.PlayForward();
        }

        public void SetData(Texture2D bgTex, Texture2D picTex, string sliderTips, string tips)
        {
            // If any child widget is unassigned, nothing is changed and an error is logged.
            if(m_bgTexture == null || m_picTexture == null || m_tipsLabel == null || m_sliderTipsLabel == null)
            {
                LogError("LoadingUI内部组件丢失");
                return;
            }
            this.m_bgTexture.mainTexture = bgTex;
            this.m_picTexture.mainTexture = picTex;
            this.m_tipsLabel.text = tips;
            this.m_sliderTipsLabel.text = sliderTips;
        }
        public void SetData(Texture2D bgTex, Texture2D picTex, string tips)
        {
            if (m_bgTexture == null || m_picTexture == null || m_tipsLabel == null || m_sliderTipsLabel == null)
            {
                LogError("LoadingUI内部组件丢失");
                return;
            }
            this.m_bgTexture.mainTexture = bgTex;
            this.m_picTexture.mainTexture = picTex;
            this.m_tipsLabel.text = tips;
        }
        public void SetProgress(float progress)
        {
            // NGUI progress bar values run from 0 to 1.
            m_tipsProgressBar.value = progress;
        }
        public void SetTips(string tips)
        {
            this.m_tipsLabel.text = tips;
        }
    }
}
