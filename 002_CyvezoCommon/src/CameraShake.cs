/*
 * Camera shake: a CameraShake component on a camera moves it randomly around its rest position
 * for the duration of a shake; Shake starts one on the last enabled CameraShake.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyvezo.Common
{
    public class CameraShake : MonoBehaviour
    {
        [Serializable]
        public class ShakeData
        {
            public float duration = 0.5f;
            public float amplitude = 0.1f;
        }

        private static CameraShake s_current;
        private Coroutine m_shaking;
        private Vector3 m_rest;

        void OnEnable()
        {
            s_current = this;
        }
        void OnDisable()
        {
            if (s_current == this)
            {
                s_current = null;
            }
        }

        public static void Shake(ShakeData data)
        {
            if (s_current == null)
            {
                return;
            }
            if (s_current.m_shaking != null)
            {
                s_current.StopCoroutine(s_current.m_shaking);
            }
            else
            {
                s_current.m_rest = s_current.transform.localPosition;
            }
            s_current.m_shaking = s_current.StartCoroutine(s_current.Shaking(data));
        }

        private IEnumerator Shaking(ShakeData data)
        {
            for (float t = 0; t < data.duration; t += Time.deltaTime)
            {
                transform.localPosition = m_rest + UnityEngine.Random.insideUnitSphere * data.amplitude;
                yield return null;
            }
            transform.localPosition = m_rest;
            m_shaking = null;
        }
    }

    public static class CyvezoMath
    {
        /// <summary>A random point on the XZ plane whose distance from center lies in [min, max].</summary>
        public static Vector3 GetRandomPosInRange(Vector3 center, float min, float max)
        {
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            float distance = UnityEngine.Random.Range(min, max);
            return center + new Vector3(Mathf.Cos(angle) * distance, 0, Mathf.Sin(angle) * distance);
        }
    }
}
