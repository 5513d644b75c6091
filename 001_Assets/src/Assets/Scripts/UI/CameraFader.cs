/*
 * Holds a single CameraFadePanel as a singleton and passes fade requests on to it. FadeIn and
 * FadeInOut first call CreateUI, which loads the panel from UIResourcePath and sets its ZOrder to
 * UIDepth on first use. FadeOut only passes the request on when a panel already exists.
 * UIResourcePath and UIDepth therefore have to be set before the first FadeIn or FadeInOut,
 * because later changes do not reach a panel that is already created. Destroying the singleton
 * also destroys the panel's game object.
 */
using UnityEngine;
using System;
using Cyvezo.Common;
using Assets.Scripts.UI.CameraFade;
using Common.Assets;

namespace Assets.Scripts.UI
{
    public class CameraFader : Singleton<CameraFader>
    {
        private string m_uiResPath;

        private CameraFadePanel m_ui;
        private bool m_inited;
        /// <summary>
        /// The default is 1000. It is applied as the panel's ZOrder only once, when CreateUI loads
        /// the panel.
        /// </summary>
        private int m_depth = 1000;

        protected override void OnDestroyInstance()
        {
            if(null != m_ui)
            {
                GameObject.Destroy(m_ui.gameObject);
                m_ui = null;
            }
            base.OnDestroyInstance();
        }

        public int UIDepth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public string UIResourcePath
        {
            get
            {
                return m_uiResPath;
            }
            set
            {
                m_uiResPath = value;
            }
        }

        #region 公共接口
        /// <summary>
        /// 淡入淡出动画
        /// </summary>
        /// <param name="color">淡入淡出颜色</param>
        /// <param name="duration">淡入时间</param>
        /// <param name="secondsToWaitInMid">淡入完全以后等待时间</param>
        public void FadeInOut(Color color, float duration, float secondsToWaitInMid)
        {
            CreateUI();

            // m_ui is still null here if loading the resource failed, and then the request is
            // dropped.
            if (null != m_ui)
            {
                m_ui.FadeInOut(color, duration, secondsToWaitInMid);
            }
        }

        /// <summary>
        /// 启用淡入动画
        /// </summary>
        /// <param name="color">淡入颜色</param>
        /// <param name="duration">淡入时间</param>
        /// <param name="finishCallback">淡入完成的回调函数</param>
        public void FadeIn(Color color, float duration, Action finishCallback)
        {
            CreateUI();

            if (null != m_ui)
            {
                m_ui.FadeIn(color, duration, finishCallback);
            }
        }

        /// <summary>
        /// 启用淡出
        /// </summary>
        public void FadeOut()
        {
            if (null != m_ui)
            {
                m_ui.FadeOut();
            }
        }

        #endregion 公共接口

        #region 私有方法
        /// <summary>
        /// 创建UI
        /// </summary>
        private void CreateUI()
        {
            // m_inited is set before the load, so a load is tried at most once. If it fails, m_ui
            // stays null and every later fade call does nothing.
            if (m_inited == true)
                return;
            m_inited = true;

            if (null == m_ui)
            {
                m_ui = AssetLoader.Instance.LoadResourceGo<CameraFadePanel>(m_uiResPath, true, false);
                if (null == m_ui)
                {
                    LogError("UI 资源无法找到, path = {0}", m_uiResPath);
                    return;
                }
                m_ui.ZOrder = m_depth;
            }
        }
        #endregion
    }
}
