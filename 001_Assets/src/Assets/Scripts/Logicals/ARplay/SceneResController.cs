/*
 * Applies a flat ambient light colour, set in the inspector, to the scene when the component
 * starts. It can also copy the scene's current ambient colour back into that field.
 */
namespace Assets.Scripts.Logicals.ARplay
{
    using Cyvezo.Common;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class SceneResController : MonoAbstract
    {
        public Color m_AmbientLight;

        public SceneResController()
        {
        }

        /// <summary>
        /// The base start logic runs before the ambient settings are applied.
        /// </summary>
        protected override void onStart()
        {
            base.onStart();
            this.@set();
        }

        /// <summary>
        /// This forces Flat mode, so the single colour replaces any gradient or skybox ambient.
        /// </summary>
        private void @set()
        {
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = this.m_AmbientLight;
        }

        /// <summary>
        /// If the mode is not Flat, it only logs a warning and still copies the current colour.
        /// </summary>
        public void GetInspectorValueFromCurrentEnv()
        {
            if (RenderSettings.ambientMode != AmbientMode.Flat)
            {
                base.LogWarning("当前ambientMode不是Flat,而是" + RenderSettings.ambientMode, new object[0]);
            }
            this.m_AmbientLight = RenderSettings.ambientLight;
            base.Log("读取当前场景设置，并设值完成", new object[0]);
        }
    }
}
