/*
 * Provides the shared application singleton. A subclass constructor records the mode and client
 * version and copies them into AppContext. OnInit hooks the main thread's quit, focus and pause
 * events, then builds and initializes platform settings, localization and the string table through
 * abstract factories. Focus changes go out to registered (callback, user data) listeners, pause
 * and resume go out through OnPaused, and a resume timestamp lets a network error just after
 * resume trigger a reset. Reset and Exit are deferred through coroutines, and the file also
 * defines the value-compared EventListener base and SummaryAttribute.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cyvezo.Common.Platform;

namespace Cyvezo.Common
{
    public abstract class ApplicationBase : Singleton<ApplicationBase>
    {
        /// <summary>
        /// Per-platform flag: quitting is allowed on PC and Mac and not on Android or iOS.
        /// </summary>
        public static readonly OSPlatformDependentValue<bool> CanQuitGame = new OSPlatformDependentValue<bool>
        {
            PC = true,
            Mac = true,
            Android = false,
            iOS = false,
        };

        // Delegate and event types

        public delegate void FocusChangedCallback(bool focused, object userData);

        /// <summary>
        /// Fire passes the user data stored at registration along with the new focus state.
        /// </summary>
        private class FocusChangedListener : EventListener<FocusChangedCallback>
        {
            public void Fire(bool focused)
            {
                m_callback(focused, m_userData);
            }
        }

        ApplicationMode m_mode;
        int m_clientVersion;
        IMainThread m_mainThread;
        /// <summary>
        /// Entries are compared by value through EventListener.Equals, so the same callback can be
        /// stored twice only with different user data.
        /// </summary>
        List<FocusChangedListener> m_focusChangedListeners;
        bool m_focused;
        float m_lastResumeTime;
        float m_lastResetTime;
        /// <summary>
        /// Cleared on resume and set by ResetImmediately, which limits automatic resets to one per
        /// resume.
        /// </summary>
        bool m_hasResetSinceLastResume;
        bool m_exiting = false;
        bool m_resetting = false;
        public event BoolHandler OnPaused;
        public event Action OnResetting;

        protected ApplicationBase(ApplicationMode mode, int clientVersion)
        {
            m_mode = mode;
            m_clientVersion = clientVersion;

            // Copies the values into AppContext so static callers can read them without this
            // instance.
            AppContext.Mode = mode;
            AppContext.ClientVersion = clientVersion;

            // Focus is assumed at start; OnApplicationFocus fires listeners only when the reported
            // state differs, so an initial true report is silent.
            m_focused = true;
            m_focusChangedListeners = new List<FocusChangedListener>();
            // Far in the past, so the one-second window in ResetOnErrorIfNecessary cannot match
            // before the first resume.
            m_lastResumeTime = -999999.0f;

            m_resetting = false;
            m_exiting = false;
        }
        protected override void OnInit(object param)
        {
            base.OnInit(param);
            // Listen for OnApplicationQuit(), OnApplicationFocus(), and OnApplicationPause()
            m_mainThread = MainThread.Instance;
            // m_mainThread must be set here before ResetOnErrorIfNecessary is called, because that
            // method starts its coroutine on it.
            m_mainThread.OnDoApplicationQuit += OnApplicationQuit;
            m_mainThread.OnDoApplicationFocus += OnApplicationFocus;
            m_mainThread.OnDoApplicationPause += OnApplicationPause;

            //设置一些平台相关的设置
            PlatformSettings platformSettings = CreatePlatformSettings();
            // Each object comes from the subclass factory and is initialized at once, in the order
            // platform settings, localization, then the string table built on the subclass's
            // string source.
            platformSettings.Init();

            Localization localization = CreateLocalization();
            localization.Init();

            Strings.Instance.Init(CreateStringSource());
        }
        protected abstract PlatformSettings CreatePlatformSettings();
        protected abstract Localization CreateLocalization();
        protected abstract IStringSource CreateStringSource();

        public static bool IsPublic()
        {
            // Reads the singleton's stored mode, so an instance must exist; AppContext.IsPublic
            // answers the same question without one.
            return s_Instance.m_mode == ApplicationMode.PUBLIC;
        }

        public static bool IsInternal()
        {
            return s_Instance.m_mode == ApplicationMode.INTERNAL;
        }

        public void UnloadUnusedAssets()
        {
            Resources.UnloadUnusedAssets();
        }

        public void Exit()
        {
            if (m_exiting)
                return; // already called
            // Never cleared, so only the first Exit call on an instance starts the exit coroutine.
            m_exiting = true;
            StartCoroutine(WaitThenExit());
        }

        public void Reset()
        {
            // IsResetting turns true when the coroutine first runs, and the reset itself happens
            // at the end of that frame.
            StartCoroutine(WaitThenReset());
        }

        public bool AddFocusChangedListener(FocusChangedCallback callback)
        {
            return AddFocusChangedListener(callback, null);
        }

        public bool AddFocusChangedListener(FocusChangedCallback callback, object userData)
        {
            // A temporary listener is built only for comparison; Contains uses the overridden
            // Equals, so an identical callback and user-data pair is rejected and false is
            // returned.
            FocusChangedListener listener = new FocusChangedListener();
            listener.Callback = callback;
            listener.UserData = userData;

            if (m_focusChangedListeners.Contains(listener))
                return false;

            m_focusChangedListeners.Add(listener);
            return true;
        }

        public bool RemoveFocusChangedListener(FocusChangedCallback callback)
        {
            // Matches only an entry that was registered with null user data.
            return RemoveFocusChangedListener(callback, null);
        }

        public bool RemoveFocusChangedListener(FocusChangedCallback callback, object userData)
        {
            FocusChangedListener listener = new FocusChangedListener();
            listener.Callback = callback;
            listener.UserData = userData;

            // Removal matches by value, so a fresh listener with the same callback and user data
            // removes the stored one.
            return m_focusChangedListeners.Remove(listener);
        }

        public bool ResetOnErrorIfNecessary()
        {
            // Example: the app resumed at realtime 100.0; an error at 100.4 is under 101.0 and no
            // reset has happened since, so a reset is scheduled and true is returned, while an
            // error at 101.2 returns false.
            if (!m_hasResetSinceLastResume && Time.realtimeSinceStartup < m_lastResumeTime + 1.0f)
            {
                // There was a network error just after app resume
                // Automatically reset app, because otherwise the
                // user could be left sitting on a screen with
                // no idea what happened.
                m_mainThread.StartCoroutine(WaitThenReset());
                return true;
            }
            return false;
        }

        public int ClientVersion
        {
            get { return m_clientVersion; }
        }

        public bool Focused
        {
            get { return m_focused; }
        }

        public bool IsExitting
        {
            get { return m_exiting; }
        }

        public bool IsResetting
        {
            get { return m_resetting; }
        }

        public float LastResetTime
        {
            get { return m_lastResetTime; }
        }

        void FireFocusChangedEvent()
        {
            // Iterates over a copy so callbacks may add or remove listeners while the event is
            // being fired.
            FocusChangedListener[] listeners = m_focusChangedListeners.ToArray();
            for (int i = 0; i < listeners.Length; i++)
                listeners[i].Fire(m_focused);
        }

        private System.Collections.IEnumerator WaitThenReset()
        {
            // Set before waiting, so IsResetting is already true for the rest of the frame.
            m_resetting = true;

            yield return new WaitForEndOfFrame();
            ResetImmediately();
        }

        private System.Collections.IEnumerator WaitThenExit()
        {
            // Yielding a plain value makes Unity resume the coroutine on the next frame.
            yield return 1; // wait one frame before quitting
            // A subclass may return a coroutine that must finish before the application exits;
            // null means exit right away.
            UnityEngine.Coroutine waitCoroutine = GetCoroutine_WaitForExit();
            if (waitCoroutine != null)
                yield return waitCoroutine;
            GeneralUtils.ExitApplication();
        }

        protected virtual UnityEngine.Coroutine GetCoroutine_WaitForExit()
        {
            //每次调用GetCoroutine_WaitForExit都新建一个协程，可以多协程，不允许成员变量保存
            return null;
        }

        void ResetImmediately()
        {
            // Logs the stack trace so the caller that triggered the reset can be found.
            Log("ApplicationBase.ResetImmediately(). Stack trace:{0}", Environment.StackTrace);

            m_resetting = true;
            // Recorded before OnResetting fires, so handlers already see the new LastResetTime and
            // the flag that blocks another automatic reset.
            m_lastResetTime = Time.realtimeSinceStartup;
            m_hasResetSinceLastResume = true;

            if (OnResetting != null)
                OnResetting();

            m_resetting = false;

            Log("\tApplicationBase.ResetImmediately completed");
        }

        protected virtual void OnApplicationQuit()
        {
            UnloadUnusedAssets();
        }

        void OnApplicationFocus(bool focus)
        {
            if (m_focused != focus)
            {
                m_focused = focus;
                FireFocusChangedEvent();
            }
        }

        void OnApplicationPause(bool pause)
        {
            // Ignores pause messages delivered before the first frame has run.
            if (Time.frameCount == 0)
                return; // pausing on app launch is odd

            if (pause)
            {
                if (OnPaused != null)
                    OnPaused(true);
            }
            else
            {
                // A resume opens a new one-second window for ResetOnErrorIfNecessary and allows
                // one new automatic reset.
                m_hasResetSinceLastResume = false;
                m_lastResumeTime = Time.realtimeSinceStartup;
                if (OnPaused != null)
                    OnPaused(false);
            }
        }
    }

    // 如果自定义delegate类型（IOnResult、ForEachFunc、YieldFunc等），需要实现IEquatable<T>并重写Equals()和GetHashCode()，这样来做Equality comparison
    public class EventListener<Delegate>
    {
        protected Delegate m_callback;
        protected object m_userData;

        public EventListener()
        {
            //C#中，没写构造就要防止父类有构造要求，不然对象构造失败
        }
        public EventListener(Delegate callback, object userData)
        {
            m_callback = callback;
            m_userData = userData;
        }

        /// <summary>
        /// Use this to get or set the listener's callback.
        /// </summary>
        public Delegate Callback
        {
            get { return m_callback; }
            set { m_callback = value; }
        }

        /// <summary>
        /// Use this to get or set the listener's user data.
        /// </summary>
        public object UserData
        {
            get { return m_userData; }
            set { m_userData = value; }
        }

        /// <summary>
        /// Two listeners are equal when their callbacks are equal and their user data is the same
        /// reference (object ==); this is what lets List.Contains and Remove match by value. Any
        /// other object falls back to object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            EventListener<Delegate> l = obj as EventListener<Delegate>;
            if (l == null)
                return base.Equals(obj);
            return m_callback.Equals(l.m_callback) && m_userData == l.m_userData;
        }

        public override int GetHashCode()
        {
            // Example: a callback hash of 5 with null user data gives 23*17+5 = 396, and with both
            // fields null the hash stays 23. Only the compared fields are mixed in, so equal
            // listeners hash alike.
            const int CODE1 = 17, CODE2 = 23;

            int hash = CODE2;
            if (m_callback != null)
                hash = hash * CODE1 + m_callback.GetHashCode();
            if (m_userData != null)
                hash = hash * CODE1 + m_userData.GetHashCode();
            return hash;
        }
    }

    #region PropertyAttribute
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SummaryAttribute : PropertyAttribute
    {
        public readonly string text;
        public readonly float space;

        /// <summary>
        /// Uses a space value of 10 when none is given.
        /// </summary>
        public SummaryAttribute(string text) : this(text, 10) {}

        public SummaryAttribute(string text, float space)
        {
            this.text = text;
            // A negative space is clamped to zero.
            if (space < 0) space = 0;
            this.space = space;
        }
    }
    #endregion
}
