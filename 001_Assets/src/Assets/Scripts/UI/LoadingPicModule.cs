/*
 * Loads the LoadingPicUI prefab from a fixed resource path when the singleton is initialised, then
 * passes show, text and progress calls on to it. Show, SetText and SetProgress do nothing when the
 * load failed.
 * FadeLength reports the view's fade time, or 0 when there is no view. Destroying the singleton
 * destroys the view's game object.
 */
using Common.Assets;
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// 过场动画最好长一点
    /// </summary>
    public class LoadingPicModule : Singleton<LoadingPicModule>
    {
        private const string PREFAB_PATH = "UI/LoadingPic";

        private LoadingPicUI m_view;

        protected override void OnInit()
        {
            base.OnInit();

            m_view = AssetLoader.Instance.
                LoadResourceGo<LoadingPicUI>(PREFAB_PATH, true, false);

            if (null == m_view)
            {
                Debug.LogError("LoadingPicModuel:加载UI资源失败");
                return;
            }
            // The module outlives the scene that first uses it, so its view must too.
            Cyvezo.NGUI.NGUIManager.KeepAcrossScenes(m_view.gameObject);
        }

        protected override void OnDestroyInstance()
        {
            if (null != m_view)
            {
                GameObject.Destroy(m_view.gameObject);
                m_view = null;
            }
            base.OnDestroyInstance();
        }

        public void Show(bool show)
        {
            if (null != m_view)
            {
                m_view.Show(show);
            }
        }

        public void SetText(string text)
        {
            if (null != m_view)
            {
                m_view.Text = text;
            }
        }

        /// <summary>
        /// The view hides itself, with a fade, only when progress is exactly 1.
        /// </summary>
        public void SetProgress(float progress)
        {
            if (null != m_view)
            {
                m_view.SetProgress(progress);
            }
        }

        public float FadeLength
        {
            get
            {
                // Returning 0 when there is no view lets a caller wait no time before continuing.
                return null == m_view ? 0 : m_view.m_fadeLength;
            }
        }
    }
}
