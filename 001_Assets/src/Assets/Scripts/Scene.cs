/*
 * Base class for scenes: it registers itself with SceneMgr on awake, and tracks loaded and
 * unloading flags. Unload creates an AsyncTask, calls the subclass's OnUnload, and returns the
 * task; the subclass completes it later through UnloadFinish.
 */
using System;
using UnityEngine;
using Cyvezo.Common;
using SolroRel.Core;

namespace Assets.Scripts
{
    public abstract class Scene : MonoAbstract
    {
        bool m_unloading;
        bool m_loaded;

        protected Scene()
        {
        }
        protected override void onAwake()
        {
            base.onAwake();
            SceneMgr.Instance.OnSceneAwake(this);
        }
        //--------------------------------------------------
        // UnLoad相关
        //--------------------------------------------------

        //--------------------------------------------------
        /// <summary>
        /// 该场景即将被卸载，进行卸载前的最后一步操作
        /// </summary>
        public void PreUnload()
        {
            OnPreUnload();
        }
        protected virtual void OnPreUnload()
        {
        }
        AsyncTask _unloadTask;
        /// <summary>
        /// 卸载该场景的资源，如果资源和SceneHub共享，那么不要执行卸载
        /// </summary>
        public ITask Unload()
        {
            // The task is created before OnUnload runs, so a subclass can call
            // UnloadProgressUpdate or UnloadFinish within OnUnload.
            m_unloading = true;
            _unloadTask = new AsyncTask();
            OnUnload();
            return _unloadTask;
        }
        protected virtual void OnUnload()
        {
        }
        public bool IsUnloading()
        {
            return m_unloading;
        }
        public bool IsLoaded()
        {
            return m_loaded;
        }
        protected void UnloadProgressUpdate(float progress)
        {
            // Valid only after Unload has created _unloadTask.
            _unloadTask.Progress = progress;
        }


        protected void UnloadFinish()
        {
            m_unloading = false;
            m_loaded = false;

            _unloadTask.Success(null);
        }

        protected void LoadFinish()
        {
            m_loaded = true;
            // SceneMgr is notified after m_loaded is set, so IsLoaded already returns true when it
            // reacts.
            SceneMgr.Instance.SceneLoaded();
        }

    }

}
