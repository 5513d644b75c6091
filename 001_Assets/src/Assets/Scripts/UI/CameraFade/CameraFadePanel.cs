/*
 * Fades a panel from transparent to a chosen colour and back, using one NGUI TweenColor on the
 * panel's game object. FadeIn and FadeInOut activate the object, set m_fading and tween from the
 * colour at alpha 0 to the colour. FadeIn then runs the caller's callback once and waits for
 * FadeOut. FadeInOut chains OnFadeInFinish, which waits m_waitSecondsInMid seconds in a coroutine
 * if that is positive and then runs DoFadeOut. DoFadeOut tweens back to alpha 0 with the stored
 * colour and duration, and OnFadeOutFinish clears m_fading and deactivates the object, which lets
 * the next fade start.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyvezo.NGUI;

namespace Assets.Scripts.UI.CameraFade
{
    class CameraFadePanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// True from the start of a fade-in until the fade-out tween finishes; while it is set,
        /// FadeIn and FadeInOut log a warning and return without doing anything.
        /// </summary>
        private bool m_fading = false;
        private TweenColor m_tween;
        private float m_waitSecondsInMid;
        /// <summary>
        /// The colour and duration are stored at fade-in so that DoFadeOut can return to the same
        /// colour at alpha 0 over the same length of time.
        /// </summary>
        private Color m_color;
        private float m_duration;
        public CameraFadePanel() { }

        protected override void onAwake()
        {
            base.onAwake();
        }

        #region 提供的公共接口
        /// <summary>
        /// 滑入动画
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="duration">滑入时间</param>
        /// <param name="finishCallback">滑入完成的回调函数</param>
        public void FadeIn(Color color, float duration, Action finishCallback)
        {
            if (m_fading == true)
            {
                LogWarning("当前正在Fading，无法再进行FadeInOut操作，请检查");
                return;
            }

            // OnFadeOutFinish leaves the object inactive, so every new fade has to activate it
            // again first.
            if (gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
            }

            m_fading = true;
            m_color = color;
            m_duration = duration;
            // The tween ends on the colour as passed, and its start is forced to the same colour
            // with alpha 0. For example, black with duration 0.5 runs from (0,0,0,0) to (0,0,0,1)
            // in 0.5 seconds.
            m_tween = TweenColor.Begin(gameObject, duration, color);
            Color fromColor = color;
            fromColor.a = 0;
            m_tween.from = fromColor;

            // 添加回调
            EventDelegate finishEvent = new EventDelegate(() =>
            {
                if (null != finishCallback)
                {
                    finishCallback();
                }
            });
            // The handler is one-shot because the fade-out reuses the same tween through
            // TweenColor.Begin. Without this, the caller's callback would run again when the
            // fade-out ends.
            finishEvent.oneShot = true;
            m_tween.AddOnFinished(finishEvent);
        }

        /// <summary>
        /// 滑出动画
        /// </summary>
        public void FadeOut()
        {
            DoFadeOut();
        }

        /// <summary>
        /// 滑入滑出动画
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="duration">滑入时间</param>
        /// <param name="secondsToWaitInMid">滑入完全以后等待时间</param>
        public void FadeInOut(Color color, float duration, float secondsToWaitInMid)
        {
            if (m_fading == true)
            {
                LogWarning("当前正在Fading，无法再进行FadeInOut操作，请检查");
                return;
            }

            if (gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
            }

            m_fading = true;
            m_color = color;
            m_duration = duration;
            // OnFadeInFinish reads this once the screen is fully covered.
            m_waitSecondsInMid = secondsToWaitInMid;
            m_tween = TweenColor.Begin(gameObject, duration, color);
            Color fromColor = color;
            fromColor.a = 0;
            m_tween.from = fromColor;
            EventDelegate onFinish = new EventDelegate(OnFadeInFinish);
            onFinish.oneShot = true;

            m_tween.AddOnFinished(onFinish);
        }
        #endregion
        private void OnFadeInFinish()
        {
            // A value of zero or less starts the fade-out on the same frame the fade-in finishes.
            if (m_waitSecondsInMid > 0)
            {
                StartCoroutine(Wait());
            }
            else
            {
                DoFadeOut();
            }
        }

        private IEnumerator Wait()
        {
            yield return new WaitForSeconds(m_waitSecondsInMid);

            DoFadeOut();
        }

        private void DoFadeOut()
        {
            // Only the target is set here, so the tween starts from whatever colour the panel has
            // now and ends at the stored colour with alpha 0.
            Color fromColor = m_color;
            fromColor.a = 0;

            m_tween = TweenColor.Begin(gameObject, m_duration, fromColor);
            EventDelegate onFinish = new EventDelegate(OnFadeOutFinish);
            onFinish.oneShot = true;

            m_tween.AddOnFinished(onFinish);
        }

        private void OnFadeOutFinish()
        {
            m_fading = false;
            gameObject.SetActive(false);
        }
    }
}
