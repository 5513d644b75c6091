/*
 * Scrolls the main texture of one material on this object's Renderer at a constant speed. Awake
 * picks the material by index and disables the component when there is no Renderer. Each update
 * adds speed times frame time to the texture offset.
 */
using UnityEngine;
using Cyvezo.Common;
namespace Common.Scripts.Animators
{
    public class UVAnimation : MonoAbstract
    {
        public int m_materialIndex = 0;

        /// <summary>
        /// Offset change per second in UV units; 0.5 on x moves the texture half its width each
        /// second.
        /// </summary>
        public Vector2 m_scrollSpeed;

        private Renderer m_renderer;
        private Material m_targetMat;
        protected override void onAwake()
        {
            base.onAwake();
            m_renderer = GetComponent<Renderer>();
            if(m_renderer == null)
            {
                LogError("没找到Renderer组件");
                enabled = false;
                return;
            }

            if(m_materialIndex > m_renderer.materials.Length - 1)
            {
                LogError("材质球索引超出限制");
                return;
            }

            // Renderer.materials gives this renderer its own material instances, so other objects
            // sharing the material do not scroll.
            m_targetMat = m_renderer.materials[m_materialIndex];
            if(m_targetMat == null)
            {
                LogError("该索引的材质球未被赋值");
                return;
            }
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            if (m_targetMat == null)
                return;

            // 根据时间计算偏移量

            Vector2 offset = m_targetMat.mainTextureOffset;
            offset += m_scrollSpeed * Time.deltaTime;
            m_targetMat.mainTextureOffset = offset;
        }
    }

}
