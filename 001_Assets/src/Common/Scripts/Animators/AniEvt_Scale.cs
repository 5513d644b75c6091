/*
 * Scales a target object to a fixed size over a set time when an animation event fires. Each fire
 * runs one coroutine that interpolates from the scale the object has at that moment to m_size. The
 * string parameter defaults to "scale".
 */
using System;
using System.Collections;
using UnityEngine;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 改变对象的比例
    /// </summary>
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/Scale")]
    public class AniEvt_Scale : AniEvtHandlerBase
    {
        public GameObject m_prop;
        [Range(0.2f,2.0f)]
        public float m_time = 1f;
        /// <summary>
        /// This is the target local scale; if left unset it is zero, which shrinks the object away.
        /// </summary>
        public Vector3 m_size;
        private Coroutine m_Coroutine;

        protected override void onAwake()
        {
            base.onAwake();
            if (string.IsNullOrEmpty(m_stringParam))
            {
                m_stringParam = "scale";
            }
        }
        protected override void OnFire()
        {
            play();
        }

        private void play()
        {
            // The previous coroutine is stopped, so a second fire while scaling restarts from the
            // current scale on the same transform.
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_Coroutine = StartCoroutine(ScaleCoroutine());
        }

        IEnumerator ScaleCoroutine()
        {
            float t = 0.0f;
            bool finished = false;
            var startScale = m_prop.transform.localScale;
            while (finished == false)
            {
                t += Time.deltaTime;
                // With m_time at 0.5, a frame that ends at t 0.25 gives a factor of 0.5, halfway
                // between start and target. Once t passes m_time the factor clamps to 1, and the
                // loop ends after setting m_size exactly.
                var factor = t / m_time;
                if (factor > 1.0f)
                {
                    finished = true;
                    factor = 1.0f;
                }

                m_prop.transform.localScale = Vector3.Lerp(startScale, m_size, factor);
                yield return 1;
            }
        }
    }
}
