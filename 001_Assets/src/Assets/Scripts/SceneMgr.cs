/*
 * Switches the app's scenes: Startup (the first scene), Hub and Game, each a scene of that name
 * loaded through Application.LoadLevel. SetNextMode starts a switch; Init, called when the
 * start-up is done, goes to the Hub. A switch waits until the current scene has reported loaded,
 * lets it unload (PreUnload, then its Unload task), loads the next scene and waits for its Scene to
 * wake (OnSceneAwake). The new scene reports loaded through SceneLoaded. A switch to or from a game
 * shows the loading screen until then. While no switch is pending the next mode is the current mode.
 */
using System.Collections;
using Assets.Scripts.UI;
using Cyvezo.Common;
using SolroRel.Core;
using UnityEngine;

namespace Assets.Scripts
{
    public class SceneMgr : Singleton<SceneMgr>
    {
        public enum Mode
        {
            Startup,
            Hub,
            Game,
        }

        private Mode m_mode = Mode.Startup;
        private Mode m_prevMode = Mode.Startup;
        private Mode m_nextMode = Mode.Startup;
        private Scene m_current;
        private int m_awakeCount;
        private bool m_loaded;
        private bool m_switching;
        private bool m_loadingShown;

        public Scene Current { get { return m_current; } }

        public Mode GetMode() { return m_mode; }
        public Mode GetPrevMode() { return m_prevMode; }
        public Mode GetNextMode() { return m_nextMode; }
        public bool IsSceneLoaded() { return m_loaded; }

        protected override void OnInit()
        {
            base.OnInit();
            SetLogger(Debugs.Log.Application);
        }

        /// <summary>
        /// 启动完成：启动场景视为已加载，切换到Hub
        /// </summary>
        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_loaded = true;
            SetNextMode(Mode.Hub);
        }

        public void OnSceneAwake(Scene scene)
        {
            // 场景名即模式名
            Mode mode;
            if (!System.Enum.TryParse(Application.loadedLevelName, out mode))
                mode = Mode.Startup;
            if ((object)m_current == null)
            {
                // 第一个场景(已销毁的场景与null相等，故比较引用)
                m_prevMode = m_nextMode = mode;
            }
            else
            {
                m_prevMode = m_mode;
            }
            m_mode = mode;
            m_current = scene;
            m_loaded = false;
            m_awakeCount++;
            Log("场景{0}启动, 上一个场景={1}", mode, m_prevMode);
        }

        public void SceneLoaded()
        {
            m_loaded = true;
            if (m_loadingShown)
            {
                m_loadingShown = false;
                Singleton<LoadingScreenModule>.Instance.HideLoading();
            }
        }

        public void SetNextMode(Mode mode)
        {
            m_nextMode = mode;
            if (!m_switching && mode != m_mode)
            {
                m_switching = true;
                StartCoroutine(Switch());
            }
        }

        private IEnumerator Switch()
        {
            // 下一帧开始：调用者(如启动场景)先做完当前的工作
            yield return null;
            while (m_nextMode != m_mode)
            {
                // 当前场景加载完成之前不切换
                while (!m_loaded)
                    yield return null;

                Mode target = m_nextMode;
                Log("切换场景:{0} -> {1}", m_mode, target);
                if (!m_loadingShown && (target == Mode.Game || m_mode == Mode.Game))
                {
                    m_loadingShown = true;
                    Singleton<LoadingScreenModule>.Instance.ShowLoading();
                }

                if (m_current != null)
                {
                    m_current.PreUnload();
                    ITask unload = m_current.Unload();
                    while (unload.Status == TaskStatus.TS_PENDING)
                        yield return null;
                }

                int awakes = m_awakeCount;
                m_loaded = false;
                Application.LoadLevel(target.ToString());
                // 等待新场景的Scene启动
                while (m_awakeCount == awakes)
                    yield return null;
            }
            m_switching = false;
        }
    }
}
