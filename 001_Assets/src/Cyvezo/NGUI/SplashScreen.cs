/*
 * Plays a list of UITextures as a splash. The first is shown at full alpha, held for
 * m_holdDuration and faded out, and each later one is faded in, held and faded out in turn.
 * OnFinish fires after the last fade-out, or at once when the list is empty. doReady sets up every
 * texture's TweenAlpha and runs once, from onStart or SetContent, whichever comes first; m_ready
 * makes the later call a no-op. Steps chain through one-shot tween finish callbacks and the
 * holding coroutine, with m_curTween and m_index as the shared cursor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    public class SplashScreen : MonoSingleton<SplashScreen>
    {
        /// <summary>
        /// Tween of the texture currently showing; fadeout, fadeoutFinish and the log lines all
        /// read it.
        /// </summary>
        TweenAlpha m_curTween = null;
        bool m_ready = false;

        public float m_holdDuration = 1f;
        public float m_fadeInSeconds = 1f;
        public AnimationCurve m_fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float m_fadeOutSeconds = 1f;
        public AnimationCurve m_fadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);

        public List<UITexture> m_textures = new List<UITexture>();
        public float m_disappearSeconds = 1f;
        /// <summary>
        /// -1 until doReady starts at the first texture; goNext increments it.
        /// </summary>
        int m_index = -1;

        Action m_onFinish;
        public event Action OnFinish
        {
            add
            {
                m_onFinish += value;
            }
            remove
            {
                m_onFinish -= value;
            }
        }

        protected override void onStart()
        {
            base.onStart();
            doReady();
        }

        protected override void onDestroy()
        {
            // Subscribers are cleared first, so none are notified during teardown.
            m_onFinish = null;
            GameObject.Destroy(this.gameObject);
            base.onDestroy();
        }

        public void SetContent(List<UITexture> textures)
        {
            // After doReady has run, the running sequence is not restarted; goNext keeps reading
            // this new list from the current index.
            m_textures = textures;
            doReady();
        }

        public void Destroy()
        {
            // Fades the whole splash object to alpha 0 over m_disappearSeconds, then destroys the
            // singleton instance.
            var tw = TweenAlpha.Begin(this.gameObject, m_disappearSeconds, 0f);
            tw.AddOnFinished(() => DestroyInstance());
        }

        public void DestroyImmediate()
        {
            DestroyInstance();
        }

        void doReady()
        {
            if (m_ready)
            {
                return;
            }
            m_ready = true;
            if (m_textures.Count == 0)
            {
                Log("完成SplashScreen");
                if (m_onFinish != null)
                {
                    m_onFinish();
                }
                return;
            }

            UITexture texture = null;
            GameObject curGo = null;
            // Textures after the first start hidden and transparent, each with a disabled
            // single-play tween that goNext later reuses to fade it in.
            for (int i = 1; i < m_textures.Count; i++)
            {
                texture = m_textures[i];
                texture.alpha = 0f;
                curGo = texture.cachedGameObject;
                curGo.SetActive(false);

                var tw = curGo.GetComponent<TweenAlpha>();
                if (tw == null)
                {
                    tw = curGo.AddComponent<TweenAlpha>();
                }
                tw.enabled = false;
                tw.style = UITweener.Style.Once;
            }

            texture = m_textures[0];
            texture.alpha = 1f;
            curGo = texture.cachedGameObject;
            curGo.SetActive(true);
            m_curTween = curGo.GetComponent<TweenAlpha>();
            if (m_curTween == null)
            {
                m_curTween = curGo.AddComponent<TweenAlpha>();
            }
            m_curTween.enabled = false;
            m_curTween.style = UITweener.Style.Once;
            m_index = 0;

            // The splash root is activated before the hold coroutine starts, because Unity cannot
            // start coroutines on an inactive object.
            this.gameObject.SetActive(true);
            holdCurrent();
        }

        void fadeout()
        {
            Log("开始FadeOut：go=" + m_curTween.gameObject);

            m_curTween.duration = m_fadeOutSeconds;
            m_curTween.animationCurve = m_fadeOutCurve;
            m_curTween.from = 1f;
            m_curTween.to = 0f;
            m_curTween.ResetToBeginning();
            EventDelegate ed = new EventDelegate(fadeoutFinish);
            // oneShot removes the callback after it fires, so reusing the same tween for later
            // fades does not stack callbacks.
            ed.oneShot = true;
            m_curTween.AddOnFinished(ed);

            m_curTween.PlayForward();
        }

        void fadeoutFinish()
        {
            Log("fadeout完毕:go=" + m_curTween.gameObject);

            m_curTween.gameObject.SetActive(false);

            if (!goNext())
            {
                Log("完成SplashScreen");

                if (m_onFinish != null)
                {
                    m_onFinish();
                }
            }
        }

        bool goNext()
        {
            m_index += 1;
            if (m_index >= m_textures.Count)
            {
                return false;
            }
            var texture = m_textures[m_index];
            var curGo = texture.cachedGameObject;
            curGo.SetActive(true);
            // Relies on doReady having added a TweenAlpha to every texture's object.
            m_curTween = curGo.GetComponent<TweenAlpha>();

            m_curTween.duration = m_fadeInSeconds;
            m_curTween.animationCurve = m_fadeInCurve;
            m_curTween.from = 0f;
            m_curTween.to = 1f;
            m_curTween.style = UITweener.Style.Once;
            EventDelegate ed = new EventDelegate(fadeinFinish);
            ed.oneShot = true;
            m_curTween.AddOnFinished(ed);

            m_curTween.PlayForward();
            Log("开始FadeIn：go=" + m_curTween.gameObject);
            return true;
        }

        void fadeinFinish()
        {
            Log("fadeIn完成，开始hold:go=" + m_curTween.gameObject);
            holdCurrent();
        }

        void holdCurrent()
        {
            // The cycle runs hold, fadeout, fadeoutFinish, goNext fade-in, fadeinFinish, then hold
            // again, until goNext runs out of textures.
            StartCoroutine(holding(() => fadeout()));
        }

        IEnumerator holding(Action afterToDo)
        {
            if (afterToDo == null)
            {
                yield break;
            }
            Log("开始hold：" + m_curTween.gameObject);

            yield return new WaitForSeconds(m_holdDuration);
            afterToDo();
        }
    }
}
