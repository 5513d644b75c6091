/*
 * Base for lazily created singletons, one per closed type T. On first access, Instance builds the
 * object under a lock through a non-public constructor and calls the parameterless OnInit. The
 * separate Init and UnInit pair guards the OnInit(object) and OnUnInit hooks against double calls,
 * and DestroyInstance undoes both so that the next Instance access creates a new object. Instances
 * can also start and stop coroutines on an assigned MonoBehaviour or on MainThread.Instance, and
 * log through an optional Logger with a prefix naming the singleton.
 */
using System;
using UnityEngine;

namespace Cyvezo.Common
{
    public abstract class Singleton<T> where T : class
    {
        /// <summary>
        /// Static per closed generic type, so each T has its own instance; the protected
        /// constructor stores the object here itself.
        /// </summary>
        protected static T s_Instance;
        private static readonly object s_syncObject = new object();
        /// <summary>
        /// Volatile, so a thread outside the lock sees true only after the instance has been stored
        /// and initialized.
        /// </summary>
        private static volatile bool s_ready = false;

        private bool m_inited = false;
        private MonoBehaviour m_mono = null;
        protected Logger m_logger = null;
        private string m_name = null;

        public static T Instance
        {
            get
            {
                // The first check skips the lock once an instance is fully built; the second,
                // inside the lock, stops two threads that both saw null from each creating one.
                if (!s_ready) 
                {
                    lock (s_syncObject) 
                    {
                        if (null == Singleton<T>.s_Instance) 
                        {
                            // Passing true lets Activator use a private or protected constructor;
                            // the base constructor has already stored the object in s_Instance, so
                            // this assignment only repeats it.
                            s_Instance = (T)(System.Activator.CreateInstance(typeof(T), true));
                            (s_Instance as Singleton<T>).OnInit();
                            s_ready = true;
                        }
                    }
                }
                return s_Instance;
            }
        }

        public static bool HasInstance
        {
            get
            {
                // Reads the field without creating anything, unlike Instance.
                return s_Instance != null;
            }
        }

        public static void DestroyInstance()
        {
            if (s_Instance != null)
            {
                // Cleared first so the next Instance access enters the lock and builds a new
                // object.
                s_ready = false;
                var smono = (s_Instance as Singleton<T>);
                // OnUnInit runs only if Init had run, matching the guard in UnInit.
                if (smono.m_inited)
                {
                    smono.m_inited = false;
                    smono.OnUnInit();
                }
                smono.OnDestroyInstance();
                s_Instance = null;
            }
        }

        protected Singleton()
        {
            // Throws when an instance already exists, including one built through Instance, so a
            // direct new after first access fails.
            if (s_Instance != null)
            {
                /*
				 * 如果这个异常被抛出的话说明你的代码中存在对该类的构造函数调用，
				 * 请不要这样做，该类是一个单例类！你应该是用 Singleton.Instance 属性得到该类的一个实例
				 */
                throw new Exception(string.Format("你正在尝试创建一个单例类的对象({0})，并且该单例已创建，请使用不要多次调用new Class()", this.GetType().ToString()));
            }
            s_Instance = this as T;
        }
        protected virtual void OnDestroyInstance()
        {
            m_mono = null;
            m_logger = null;
        }

        /// <summary>
        /// Only the first call runs OnInit(param); later calls log an error until UnInit clears the
        /// flag. This path is separate from the parameterless OnInit that Instance calls.
        /// </summary>
        public void Init(object param=null)
        {
            if (m_inited)
            {
                LogError("已经初始化过，请检查逻辑");
            }
            else
            {
                m_inited = true;
                OnInit(param);
            }
        }
        protected virtual void OnInit()
        {
        }
        protected virtual void OnInit(object param)
        {
        }
        protected virtual void OnUnInit()
        {
        }
        public void UnInit()
        {
            if (!m_inited)
            {
                LogError("尚未初始化过，不能进行UnInit调用，请检查逻辑");
            }
            else
            {
                m_inited = false;
                OnUnInit();
            }
        }

        public void SetLogName(string name)
        {
            m_name = name;
        }
        public void SetLogger(Logger logger)
        {
            m_logger = logger;
        }
        protected void SetMono(MonoBehaviour mono)
        {
            m_mono = mono;
        }
        /// <summary>
        /// Prefers the MonoBehaviour from SetMono, then MainThread.Instance; with neither, it logs
        /// an error and returns null, which the Coroutine overload of StopCoroutine treats as a
        /// no-op.
        /// </summary>
        protected Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (m_mono != null)
            {
                return m_mono.StartCoroutine(routine);
            }
            else if (MainThread.Instance == null)
            {
                LogError("单例模式{0} StartCoroutine() 错误，MainThread.Instance==null", GetType().ToString());
                return null;
            }
            return MainThread.Instance.StartCoroutine(routine);
        }
        protected void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                return;
            if (m_mono != null)
            {
                m_mono.StopCoroutine(routine);
            }
            else if (MainThread.Instance == null)
            {
                LogError("单例模式{0} StopCoroutine() 错误，MainThread.Instance==null", GetType().ToString());
            }
            else
            {
                MainThread.Instance.StopCoroutine(routine);
            }
        }
        protected void StopCoroutine(System.Collections.IEnumerator routine)
        {
            if (m_mono != null)
            {
                m_mono.StopCoroutine(routine);
            }
            else if (MainThread.Instance == null)
            {
                LogError("单例模式{0} StopCoroutine() 错误，MainThread.Instance==null", GetType().ToString());
            }
            else
            {
                MainThread.Instance.StopCoroutine(routine);
            }
        }

        protected void LogDebug(string format, params object[] args)
        {
            // Each log level goes to m_logger when one is set, otherwise to CyvezoDebug; debug and
            // info both map to CyvezoDebug.Log.
            string content = GetContent(format, args);
            if (m_logger != null)
                m_logger.PrintDebug(content);
            else
            {
                CyvezoDebug.Log(content);
            }
        }
        protected void Log(string format, params object[] args)
        {
            string content = GetContent(format, args);
            if (m_logger != null)
                m_logger.PrintInfo(content);
            else
            {
                CyvezoDebug.Log(content);
            }
        }
        protected void LogWarning(string format, params object[] args)
        {
            string content = GetContent(format, args);
            if (m_logger != null)
                m_logger.PrintWarning(content);
            else
            {
                CyvezoDebug.LogWarning(content);
            }
        }
        protected void LogError(string format, params object[] args)
        {
            string content = GetContent(format, args);
            if (m_logger != null)
                m_logger.PrintError(content);
            else
            {
                CyvezoDebug.LogError(content);
            }
        }
        private string GetContent(string format, params object[] args)
        {
            // The type name becomes the default label on first use and is kept, though a later
            // SetLogName still replaces it.
            if (string.IsNullOrEmpty(m_name))
            {
                m_name = GetType().ToString();
            }
            // Arguments pass through GeneralUtils.SafeFormat before the singleton name prefix is
            // added.
            return string.Format("单例[{0}] {1}", m_name, GeneralUtils.SafeFormat(format, args));
        }
    }
}
