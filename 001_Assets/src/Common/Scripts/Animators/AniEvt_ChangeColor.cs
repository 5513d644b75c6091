/*
 * On a matching event (key "color" by default), picks a random entry from m_colors and fades every
 * material collected in onAwake toward it over m_time seconds. The same index is never picked
 * twice in a row when more than one color exists. A new event stops the running fade and starts
 * another from the first collected material's current color.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyvezo;
using Cyvezo.Common;
namespace Common.Scripts.Animators
{
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/ChangeColor")]
    public class AniEvt_ChangeColor : AniEvtHandlerBase
    {
        public GameObject[] m_materails;

        public Color[] m_colors;

        [Range(0.2f, 2)]
        public float m_time;

        List<Material> m_materialList;

        Color m_envColor;

        private int lastColor = 0;

        #region unity function


        protected override void onAwake()
        {
            base.onAwake();
            if (string.IsNullOrEmpty(m_stringParam))
            {
                m_stringParam = "color";
            }

            m_materialList = new List<Material>();
            for (int i = 0; i < m_materails.Length; i++)
            {
                if (m_materails[i] == null)
                {
                    continue;
                }
                var render = m_materails[i].GetComponent<Renderer>();
                if (render == null)
                {
                    continue;
                }
                // Renderer.materials yields the renderer's own material instances; duplicates are
                // skipped so each material is tinted only once per frame.
                foreach (var item in render.materials)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    if (!m_materialList.Contains(item))
                    {
                        m_materialList.Add(item);
                    }
                }
            }
        }


        #endregion
        protected override void OnFire()
        {
            play();
        }

        private void play()
        {
            if (m_colors.Length == 0)
            {
                return;
            }

            // Starting from the previous index makes the loop reroll until the index differs. With
            // a single color the loop is skipped and index 0 is used. Example: three colors with
            // last index 1, so Range(0,3) draws from 0 to 2 until it gets 0 or 2.
            int random = lastColor;
            while (random == lastColor && m_colors.Length > 1)
            {
                random = UnityEngine.Random.Range(0, m_colors.Length);
            }
            lastColor = random;
            m_envColor = m_colors[random];
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_Coroutine = StartCoroutine(colorCoroutine());
        }
        Coroutine m_Coroutine;


        IEnumerator colorCoroutine()
        {
            // All materials fade from the first material's color, so any material with a different
            // color jumps to it on the first frame.
            Color fromColor = m_materialList[0].color;
            float t = 0f;

            bool finished = false;
            while (!finished)
            {
                t += Time.deltaTime;
                // Example: m_time 0.5 at 60 fps raises factor by about 0.033 per frame, and it
                // clamps to 1 after about 30 frames.
                float factor = t / m_time;
                if (factor > 1)
                {
                    finished = true;
                    factor = 1f;
                }

                Color color = Color.Lerp(fromColor, m_envColor, factor);
                for (int i = 0; i < m_materialList.Count; i++)
                {
                    m_materialList[i].color = color;
                }
                yield return 1;
            }
        }
    }
}
