/*
 * The loading screen shown while a scene or a game loads: ShowLoading fades LoadingScreenView2 in
 * (made from its prefab on first use and kept across scenes), SetProgress moves its progress and
 * returns the seconds the bar needs to get there, HideLoading fades it out and hides it.
 */
using Assets.Scripts.UI.LoadingScreen;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class LoadingScreenModule : Singleton<LoadingScreenModule>
    {
        private const string PREFAB_PATH = "Prefabs/UI/LoadingScreen/LoadingScreenView2";

        private LoadingScreenView2 m_view;
        private bool m_showing;

        private LoadingScreenModule()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            SetLogger(Debugs.Log.LoadingScreen);
        }

        protected override void OnDestroyInstance()
        {
            if (m_view != null)
            {
                Object.Destroy(m_view.gameObject);
            }
            m_view = null;
            base.OnDestroyInstance();
        }

        public bool IsShowing
        {
            get { return m_showing && m_view != null; }
        }

        public void ShowLoading()
        {
            LoadingScreenView2 view = GetView();
            if (view == null)
            {
                return;
            }
            Log("显示加载界面");
            m_showing = true;
            view.ResetView();
            view.FadeIn(Color.black, () => { });
        }

        public void HideLoading()
        {
            if (!IsShowing)
            {
                return;
            }
            Log("隐藏加载界面");
            m_showing = false;
            LoadingScreenView2 view = m_view;
            view.FadeOut(Color.black, () =>
            {
                if (view != null && !m_showing)
                {
                    view.Show(false);
                }
            });
        }

        /// <summary>
        /// 设置加载进度(0-1)，返回进度条走到该位置还需要的秒数
        /// </summary>
        public float SetProgress(float progress)
        {
            LoadingScreenView2 view = GetView();
            if (view == null)
            {
                return 0f;
            }
            LogDebug("加载进度 {0}%", Mathf.RoundToInt(progress * 100));
            return view.SetProgress(progress);
        }

        private LoadingScreenView2 GetView()
        {
            if (m_view == null)
            {
                m_showing = false;
                m_view = UIPanelMonoAbstract.Create<LoadingScreenView2>(PREFAB_PATH);
                if (m_view == null)
                {
                    LogError("加载界面的预制体不存在: {0}", PREFAB_PATH);
                    return null;
                }
                NGUIManager.KeepAcrossScenes(m_view.gameObject);
                m_view.ResetView();
            }
            return m_view;
        }
    }
}
