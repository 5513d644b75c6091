/*
 * Runs work on thread-pool threads and hands callbacks back to the engine's main thread. Main-thread
 * callbacks go through Cyvezo.Common.MainThread.Instance.Invoke when the app's MainThread exists,
 * otherwise into Loom's own queue, which its hidden component drains in Update. Coroutines run on
 * that component, which is created on first use and kept across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Cyvezo.Common;
using UnityEngine;

namespace SolroRel.Core
{
    public class Loom : MonoBehaviour
    {
        private static Loom s_instance;
        private static readonly List<Action> s_queue = new List<Action>();
        private readonly List<Action> m_running = new List<Action>();

        /// <summary>
        /// 取得(必要时创建)Loom对象，须在主线程调用
        /// </summary>
        public static Loom Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject("_LOOM_");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<Loom>();
                }
                return s_instance;
            }
        }

        public static void RunAsync(Action action)
        {
            RunAsync(state => action(), null);
        }

        /// <summary>
        /// 在线程池中执行，异常会被记录而不会终止程序
        /// </summary>
        public static void RunAsync(Action<object> action, object param)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action(state);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Loom.RunAsync 线程执行异常: " + ex);
                }
            }, param);
        }

        /// <summary>
        /// 线程安全：把action排到主线程执行
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            var mainThread = MainThread.Instance;
            if (mainThread != null)
            {
                mainThread.Invoke(action);
                return;
            }
            lock (s_queue)
            {
                s_queue.Add(action);
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }

        void Update()
        {
            lock (s_queue)
            {
                m_running.AddRange(s_queue);
                s_queue.Clear();
            }
            foreach (var action in m_running)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Loom.RunOnMainThread 执行异常: " + ex);
                }
            }
            m_running.Clear();
        }

        void OnDestroy()
        {
            if (s_instance == this)
                s_instance = null;
        }
    }
}
