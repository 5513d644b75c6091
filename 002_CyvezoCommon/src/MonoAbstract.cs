/*
 * Base of the app's components: forwards Unity's messages to lower-case virtual hooks, caches the
 * Transform and logs with the component's type name. Info lines are written only while debug is
 * on; warnings and errors always.
 */
using UnityEngine;

namespace Cyvezo.Common
{
    public abstract class MonoAbstract : MonoBehaviour
    {
        public bool debug = false;
        protected Transform mTrans;
        protected bool mDestroyed = false;

        public Transform Trans
        {
            get
            {
                if (mTrans == null)
                {
                    mTrans = transform;
                }
                return mTrans;
            }
        }

        void Awake()
        {
            mTrans = transform;
            onAwake();
        }
        void Start()
        {
            onStart();
        }
        void OnEnable()
        {
            onEnable();
        }
        void OnDisable()
        {
            onDisable();
        }
        void Update()
        {
            onUpdate();
        }
        void LateUpdate()
        {
            onLateUpdate();
        }
        void FixedUpdate()
        {
            onFixedUpdate();
        }
        void OnDestroy()
        {
            mDestroyed = true;
            onDestroy();
        }
        void OnApplicationQuit()
        {
            onApplicationQuit();
        }
        void OnApplicationPause(bool pause)
        {
            onApplicationPause(pause);
        }
        void OnApplicationFocus(bool focus)
        {
            onApplicationFocus(focus);
        }

        protected virtual void onAwake()
        {
        }
        protected virtual void onStart()
        {
        }
        protected virtual void onEnable()
        {
        }
        protected virtual void onDisable()
        {
        }
        protected virtual void onUpdate()
        {
        }
        protected virtual void onLateUpdate()
        {
        }
        protected virtual void onFixedUpdate()
        {
        }
        protected virtual void onDestroy()
        {
        }
        protected virtual void onApplicationQuit()
        {
        }
        protected virtual void onApplicationPause(bool pause)
        {
        }
        protected virtual void onApplicationFocus(bool focus)
        {
        }

        protected void Log(string format, params object[] args)
        {
            if (debug)
            {
                CyvezoDebug.Log(GetContent(format, args));
            }
        }
        protected void LogWarning(string format, params object[] args)
        {
            CyvezoDebug.LogWarning(GetContent(format, args));
        }
        protected void LogError(string format, params object[] args)
        {
            CyvezoDebug.LogError(GetContent(format, args));
        }
        private string GetContent(string format, object[] args)
        {
            return string.Format("[{0}] {1}", GetType().Name, GeneralUtils.SafeFormat(format, args));
        }
    }

    /// <summary>
    /// A component that is the one instance of its type: Instance is the live component (the one that
    /// woke first, or one found in the scene), null when none exists.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoAbstract where T : MonoSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                }
                return s_instance;
            }
        }

        public static bool HasInstance
        {
            get
            {
                return Instance != null;
            }
        }

        public static void DestroyInstance()
        {
            if (s_instance != null)
            {
                Destroy(s_instance.gameObject);
            }
            s_instance = null;
        }

        protected override void onAwake()
        {
            base.onAwake();
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
        }

        protected override void onDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
            base.onDestroy();
        }
    }
}
