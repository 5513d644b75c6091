/*
 * Scene component that hosts the single running Game. Games are registered by name in a static
 * table. Before the scene loads, SetNextGame validates a name and its startup parameter and stores
 * them; onAwake then instantiates the registered type and calls Init with that parameter. Each
 * frame the scene forwards its update to the game. On unload it calls UnInit and finishes
 * unloading one frame later. Through IGameScene it also serves the game's progress, load-finish
 * and coroutine requests, using the static current instance that every Game helper relies on.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Defines;
using Assets.Scripts.UI;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games
{
    public class GameScene : Scene, IGameScene
    {
        /// <summary>
        /// 正在运行的GameScene实例
        /// </summary>
        private static GameScene s_current;

        /// <summary>
        /// 正在运行的Game实例
        /// </summary>
        private static Game s_game;

        #region 游戏注册管理

        /// <summary>
        /// 字典，存储通过RegGame注册的游戏类型，Key=游戏Name，Value=Type
        /// </summary>
        private static Dictionary<string, GameRegisterParams> s_gameDic = new Dictionary<string, GameRegisterParams>();

        #endregion

        /// <summary>
        /// 用于启动下一个游戏的名称，仅在进入GameScene前通过SetNextGame函数设置
        /// </summary>
        private static string s_nextGameName;

        /// <summary>
        /// Game的启动参数
        /// </summary>
        private static object s_startupParam;

        /// <summary>
        /// 当前的加载进度
        /// </summary>
        private float m_progress;

        void IGameScene.NotifyLoadFinish()
        {
            LoadFinish();
        }

        /// <summary>
        /// 累加进度，会自动检查，保证增加后当前进度在0到1之间
        /// </summary>
        float IGameScene.AddLoadProgress(float delta)
        {
            // m_progress keeps the raw sum, so 0.4 followed by a delta of +0.3 stores 0.7. The
            // value returned is whatever LoadingScreenModule.SetProgress gives back.
            m_progress += delta;
            return Singleton<LoadingScreenModule>.Instance.SetProgress(m_progress);
        }

        /// <summary>
        /// 更新进度条，会自动检查，保证值在0到1之间
        /// </summary>
        float IGameScene.SetLoadProgress(float newProgress)
        {
            m_progress = newProgress;
            return Singleton<LoadingScreenModule>.Instance.SetProgress(m_progress);
        }

        /// <summary>
        /// 获得当前的GameScene
        /// </summary>
        public static IGameScene Current
        {
            // This is null before any GameScene wakes and again after the current one is
            // destroyed.
            get { return s_current; }
        }

        /// <summary>
        /// 获得当前的Game实例
        /// </summary>
        public static Game CurrentGame
        {
            get { return s_game; }
        }

        /// <summary>
        /// 注册游戏类型到GameScene中，后续使用GameUtils.StartGame可以启动已注册的游戏
        /// </summary>
        /// <typeparam name="T">自定义Game类型</typeparam>
        /// <param name="name">游戏名，后续通过GameUtils.StartGame输入</param>
        /// <param name="startupParamType">Game的Init(object param)的参数类型</param>
        /// <param name="startupParamRequired">是否需要启动参数，如果为true，则调用StartGame之前必须要提供启动参数</param>
        public static void RegGame<T>(string name, System.Type startupParamType, bool startupParamRequired = false) where T : Game, new()
        {
            // A duplicate name is logged and ignored, and the first registration stays.
            if (s_gameDic.ContainsKey(name))
            {
                CyvezoDebug.LogError("名字为{0}的Game已经注册过，请检查", name);
                return;
            }

            s_gameDic.Add(name, new GameRegisterParams()
            {
                gameType = typeof(T),
                startupParamType = startupParamType,
                startupParamRequired = startupParamRequired,
            });
        }

        /// <summary>
        /// 检查给定的名字是否已经注册
        /// </summary>
        public static bool HasGameRegisted(string name)
        {
            // Null and empty names return false before reaching the dictionary, because
            // ContainsKey throws on a null key.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            return s_gameDic.ContainsKey(name);
        }

        /// <summary>
        /// 设置下一个游戏的启动参数
        /// </summary>
        public static bool SetNextGame(string name, object startupParam)
        {
            // The indexer throws KeyNotFoundException for an unregistered name, so callers check
            // HasGameRegisted first, as GameUtils.StartGame does.
            GameRegisterParams grp = s_gameDic[name];
            if (startupParam == null)
            {
                if (grp.startupParamRequired)
                {
                    return false;
                }
            }
            else
            {
                // The runtime type must equal the registered type exactly; an instance of a
                // derived type returns false.
                if (!startupParam.GetType().Equals(grp.startupParamType))
                {
                    return false;
                }
            }

            // The fields are stored only on success, so a rejected call leaves any earlier choice
            // in place.
            s_nextGameName = name;
            s_startupParam = startupParam;
            return true;
        }

        /// <summary>
        /// 设置下一个游戏
        /// </summary>
        public static bool SetNextGame(string name)
        {
            return SetNextGame(name, null);
        }

        protected override void onAwake()
        {
            // A second instance returns early without becoming current and without calling
            // base.onAwake.
            if (s_current != null)
            {
                LogError("GameScene的实例已经存在，请检查逻辑");
                return;
            }
            
            // This is set before the game's Init so that Init can already reach Current for
            // progress, coroutines and LoadFinish.
            s_current = this;
            base.onAwake();
            GameRegisterParams registedParams = null;
            // SetNextGame must have run first, because TryGetValue throws on a null name.
            if (s_gameDic.TryGetValue(s_nextGameName, out registedParams))
            {
                s_game = System.Activator.CreateInstance(registedParams.gameType) as Game;
                s_game.Init(s_startupParam);
            }
            else
            {
                // Loading is marked finished before the switch back to Hub mode, so the mode
                // change is not held behind an unfinished load.
                LoadFinish();
                LogError("GameScene开启，但是未找到name={0}的类型注册，错误，返回Hub", s_nextGameName);
                Singleton<SceneMgr>.Instance.SetNextMode(SceneMgr.Mode.Hub);
            }
        }
        
        protected override void onDestroy()
        {
            // Only the registered instance clears the statics, so destroying a rejected duplicate
            // leaves the running game untouched.
            if (s_current == this)
            {
                s_current = null;
                s_game = null;
            }
            base.onDestroy();
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            if (s_game != null)
            {
                s_game.Update();
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            // UnInit runs before the wait coroutine starts, so the game's cleanup finishes before
            // UnloadFinish.
            if (s_game != null)
            {
                s_game.UnInit();
            }

            StartCoroutine(WaitGameUninit());
        }

        /// <summary>
        /// Reports 0.1 unload progress, then waits one frame, because Unity treats a yielded value
        /// of 1 like null. After that it signals that unloading is complete.
        /// </summary>
        private IEnumerator WaitGameUninit()
        {
            UnloadProgressUpdate(0.1f);
            yield return 1;
            UnloadFinish();
        }

        /// <summary>
        /// These explicit interface members let Game reach the component's coroutine methods
        /// through IGameScene.
        /// </summary>
        Coroutine IGameScene.StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        void IGameScene.StopCoroutine(Coroutine routine)
        {
            StopCoroutine(routine);
        }

        void IGameScene.StopAllCoroutines()
        {
            StopAllCoroutines();
        }
    }
}
