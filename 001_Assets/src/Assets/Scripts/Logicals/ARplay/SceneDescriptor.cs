/*
 * Applies a flat ambient colour and intensity from its inspector fields to the scene's render
 * settings at start. An editor helper copies the current settings back into those fields.
 */
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 场景描述组件(场景中任意一个active==true的GameObject应用本组件,否则ARScenenAgent无法找到并自动应用)
    /// </summary>
    /// <remarks>
    /// 工作流程:inspector值-(启动时应用)->环境
    /// </remarks>
    public class SceneDescriptor : MonoAbstract
    {
        //环境光设置
        public Color m_AmbientLight;
        public float m_AmbientIntensity = 1f;

        protected override void onStart()
        {
            base.onStart();

            set();
        }

        /// <summary>
        /// Forces flat mode first, so ambientLight acts as one uniform ambient colour.
        /// </summary>
        void set()
        {
            //设置环境光
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = m_AmbientLight;
            RenderSettings.ambientIntensity = m_AmbientIntensity;
        }

        ////////////////////////////////////////////////////////////
        ///编辑器工具函数
        ////////////////////////////////////////////////////////////
        public void GetInspectorValueFromCurrentEnv()
        {
            if(RenderSettings.ambientMode != UnityEngine.Rendering.AmbientMode.Flat)
            {
                // The values are still copied after this warning, so a scene that is not flat is
                // captured as if it were.
                LogWarning("当前ambientMode不是Flat,而是"+ RenderSettings.ambientMode);
            }
            m_AmbientLight = RenderSettings.ambientLight;
            m_AmbientIntensity = RenderSettings.ambientIntensity;

            Log("读取当前场景设置，并设值完成");
        }
    }
}
