/*
 * Acts as the single persistent object that other code hooks into for Unity's frame and
 * application callbacks. Awake registers the first instance as the singleton and installs a
 * debugger globally. Update refreshes an optional FPS readout, runs due timed callbacks, then
 * raises OnDoUpdate. Actions passed to Invoke are queued under a lock, so other threads can add
 * them, and they run on the next FixedUpdate. Log messages, resolution changes, and application
 * quit, pause and focus are forwarded to registered handlers.
 */
using UnityEngine;
using System.Collections;
using System;
using Cyvezo.Common.Debug;
using System.Collections.Generic;

namespace Cyvezo.Common
{
    public abstract class MainThread : MonoAbstract, IMainThread
    {
        [SerializeField]
        bool runInBackground = false;
        [SerializeField]
        bool keepAlive = true;
        public LogLevel logLevel = LogLevel.Warning;
        public bool m_enableFps = true;
        public float m_fpsRefreshInterval = 1;


		private static MainThread mInstance;
		private Application.LogCallback mLogCallback; // 用户日志处理回调
		int mLastScreenWidth;
		int mLastScreenHeight = 0;
		
		// fps
		FpsCalculation m_fps;
		GUIText m_fpsText;

		private IDebug mDebugger;
        /// <summary>
        /// 初始单例
        /// </summary>
		public static IMainThread Instance { get { return mInstance; } }

		/// <summary>
		/// 当前使用的调试器
		/// </summary>
		public IDebug Debugger { get { return mDebugger; } }

		/// <summary>
		/// 创建调试的适配器以使用，如果子类实现，则使用该类而不使用内部的QkaDebugImpl
		/// </summary>
		/// <returns>The debugger.</returns>
		protected virtual IDebug CreateDebugger()
		{
            return null;
		}

		/// <summary>
		/// A second MainThread only logs an error and returns, leaving the existing singleton and
		/// debugger in place; its onDestroy later leaves them alone too.
		/// </summary>
		protected override void onAwake()
		{
			// 判重
			if (mInstance != null)
			{
                UnityEngine.Debug.LogError("已经存在一个MainThread,不允许！");
                return;
			}
			mInstance = this;
			if (keepAlive)
				DontDestroyOnLoad(gameObject);

			// 启动调试器,创建QkaDebug实例
			mDebugger=CreateDebugger();
			// A subclass supplies its own debugger by overriding CreateDebugger; a null return
			// falls back to the built-in implementation at the configured logLevel.
			if (mDebugger==null)
			{
				if (debug)
				{
					UnityEngine.Debug.Log("生成默认QkaDebug");
				}
				mDebugger=new Cyvezo.Common.Debug.CyvezoDebugImpl(logLevel);
			}
			// The debugger is installed globally so CyvezoDebug calls route to it. It is set
			// back to null on destroy and on quit.
			CyvezoDebug.SetInstance(mDebugger);
		}

		protected override void onStart()
		{
			mLastScreenWidth = Screen.width;
			mLastScreenHeight = Screen.height;
			Application.runInBackground = runInBackground;
		}
		
		protected override void onDestroy()
		{
			// Only the registered instance clears the global state, so destroying a rejected
			// duplicate doesn't unhook the live singleton.
			if (mInstance != this) return;
			// 退出,客户端框架 清理
			mInstance = null;
			CyvezoDebug.SetInstance(null);
		}
		
		/// <summary>
		/// Unlike onDestroy, this clears the singleton and debugger without checking which instance
		/// runs it, then notifies game code through OnDoApplicationQuit.
		/// </summary>
		protected override void onApplicationQuit()
		{
			// 退出,客户端框架 清理
			mInstance = null;
			CyvezoDebug.SetInstance(null);

			// 退出 游戏层
			if (OnDoApplicationQuit != null)
				OnDoApplicationQuit();
		}
		
		protected override void onApplicationPause (bool pause)
		{
            if (OnDoApplicationPause != null)
                OnDoApplicationPause(pause);
		}

		protected override void onApplicationFocus (bool focus)
		{
            if (OnDoApplicationFocus != null)
                OnDoApplicationFocus(focus);
		}

		protected override void onUpdate()
		{
            // The FPS readout is built lazily on first use, and only while both the flag and
            // AppContext.IsInternal are true; the value shown is rounded to a whole number.
            if (m_enableFps && AppContext.IsInternal)
            {
                if (m_fps == null) CreateFps();
                m_fps.DoUpdate();
                var sfps = Mathf.RoundToInt(m_fps.FpsValue).ToString();

                if (m_fpsText != null) m_fpsText.text = sfps;
            }

            // Timed callbacks run before OnDoUpdate subscribers in the same frame.
            ProcessSchedulerdCallbacks();

            if (OnDoUpdate != null)
                OnDoUpdate();
		}

		protected override void onLateUpdate ()
		{
			// 检查屏幕信息是否发生变化
			if (OnResolutionChange != null)
			{
				// Screen size is tracked only while a handler is attached, and it is stored after
				// the event fires. A change made while nobody listens is reported on the first
				// LateUpdate after someone subscribes.
				if (mLastScreenHeight != Screen.height ||
					mLastScreenWidth != Screen.width)
				{
					OnResolutionChange();
					mLastScreenWidth = Screen.width;
					mLastScreenHeight = Screen.height;
				}
			}
			if (OnDoLateUpdate != null)
				OnDoLateUpdate();
		}

		/// <summary>
		/// Invoke adds to _queuedMethod under this lock. FixedUpdate moves the contents into
		/// _tmpQueueMethod under the same lock, then runs them after releasing it. Running outside
		/// the lock lets a callback queue more work without blocking; that work waits for the next
		/// FixedUpdate.
		/// </summary>
		object _queueMethodLock = new object();
		List<IInvoke> _tmpQueueMethod = new List<IInvoke>();
		List<IInvoke> _queuedMethod = new List<IInvoke>();

		protected override void onFixedUpdate ()
		{
			lock (_queueMethodLock)
			{
				_tmpQueueMethod.Clear();
				if (_queuedMethod.Count != 0)
				{
					_tmpQueueMethod.AddRange(_queuedMethod);
					_queuedMethod.Clear();
				}
			}
			if (_tmpQueueMethod.Count > 0)
			{
				foreach (IInvoke item in _tmpQueueMethod)
				{
					item.Invoke();
				}
			}
			if (OnDoFixedUpdate != null)
				OnDoFixedUpdate();
		}

		protected override void onEnable()
		{
			Application.logMessageReceived += mLogCallback;
		}

		protected override void onDisable()
		{
			Application.logMessageReceived -= mLogCallback;
		}

		#region Event Handler
        public event Action OnDoUpdate;
        public event Action OnDoFixedUpdate;
        public event Action OnDoLateUpdate;
        public event Action OnResolutionChange;
        public event Action OnDoApplicationQuit;
        public event BoolHandler OnDoApplicationPause;
        public event BoolHandler OnDoApplicationFocus;
		#endregion

		private interface IInvoke
		{
			void Invoke();
		}


		private class InvokeInfor0Param : IInvoke
		{
			private Action handler;
			public InvokeInfor0Param(Action callBack)
			{
				handler = callBack;
			}
			public void Invoke()
			{
				handler();
			}
		}

		private class InvokeInfoDelayParam : IInvoke
		{
			private Action handler;
			private float delay;
			public InvokeInfoDelayParam(Action callback, float delay)
			{
				handler = callback;
				this.delay = delay;
			}
			/// <summary>
			/// The delay starts when FixedUpdate drains the queue, not when Invoke is called. It
			/// runs as a WaitForSeconds coroutine on the singleton, so it follows scaled time.
			/// </summary>
			public void Invoke()
			{
				if (handler == null) return;
				mInstance.StartCoroutine(waitToCallback());
			}

			IEnumerator waitToCallback()
			{
				yield return new WaitForSeconds(delay);
				handler();
			}
		}
        /// <summary>
        /// 注册日志回调
        /// </summary>
        /// <param name="callback"></param>
		public void RegLogCallback( Application.LogCallback callback )
		{
			// This replaces any earlier callback rather than adding one. The subscription to
			// Application.logMessageReceived happens in OnEnable, or here when already enabled.
			if (isActiveAndEnabled)
			{
				Application.logMessageReceived -= mLogCallback;
				Application.logMessageReceived += callback;
			}
			mLogCallback = callback;
		}
        /// <summary>
        /// 在fixedUpdate调用，线程安全
        /// </summary>
        /// <param name="handler"></param>
        public void Invoke(Action handler)
		{
			var param = new InvokeInfor0Param(handler);
			lock (_queueMethodLock)
			{
				_queuedMethod.Add(param);
			}
		}
		/// <summary>
		/// 延时执行，线程安全
		/// </summary>
		/// <param name="handler"></param>
		/// <param name="delay"></param>
		public void Invoke(Action handler, float delay)
		{
			var param = new InvokeInfoDelayParam(handler, delay);
			lock (_queueMethodLock)
			{
				_queuedMethod.Add(param);
			}
		}

		/// <summary>
		/// 查询是否是debug
		/// </summary>
        /// <returns></returns>
        public bool IsDebug { get { return debug; } }

		#region Timer
		private class SchedulerContext
		{
			public ScheduledCallback m_callback;
			public bool m_realTime;
			public float m_secondsToWait;
			public float m_secondsWaited;
			public float m_startTime;
			public object m_userData;
		}
		
		/// <summary>
		/// Timer list, created by the first SchedulCallback. Unlike the Invoke queue, these methods
		/// take no lock, and the list is read in Update.
		/// </summary>
		private List<SchedulerContext> m_schedulerContexts;
		
		
		/// <summary>
		/// 取消匹配的计划任务
		/// </summary>
		/// <returns>返回true表示已经取消,false表示没有匹配的计划任务.</returns>
		public bool CancelScheduledCallback(ScheduledCallback cb)
		{
			return this.CancelScheduledCallback(cb, null);
		}
		public bool CancelScheduledCallback(ScheduledCallback cb, object userData)
		{
			if (GeneralUtils.IsCallbackValid(cb))
			{
				if (m_schedulerContexts == null)
					return false;
				if (m_schedulerContexts.Count == 0)
					return false;
				
				//遍历任务链表
				for(int i=0;i<m_schedulerContexts.Count;++i)
				{
					SchedulerContext context=m_schedulerContexts[i];
					// Matches on both callback and userData; userData is compared as object
					// references, so only the same instance matches.
					if (context.m_callback == cb && context.m_userData == userData)
					{
						m_schedulerContexts.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// 增加一个回调任务
		/// </summary>
		public bool SchedulCallback(float secondsToWait, bool realTime, ScheduledCallback cb)
		{
			return this.SchedulCallback(secondsToWait, realTime, cb,null);
		}
		/// <summary>
		/// A callback already scheduled with the same userData is rejected with false rather than
		/// rescheduled, so at most one entry can match a cancel.
		/// </summary>
		public bool SchedulCallback(float secondsToWait, bool realTime, ScheduledCallback cb, object userData)
		{
			if (GeneralUtils.IsCallbackValid(cb)==false) return false;
			
			if (m_schedulerContexts == null)
			{
				m_schedulerContexts = new List<SchedulerContext>();
			}
			//是否已经存在一个相同的任务
			else
			{
				foreach(var context in m_schedulerContexts)
				{
					if (context.m_callback == cb && context.m_userData == userData)
					{
						return false;
					}
				}
			}

			SchedulerContext item = new SchedulerContext();
			// The start time is recorded in both modes but is read only in real-time mode.
			item.m_startTime = Time.realtimeSinceStartup;
			item.m_secondsToWait = secondsToWait;
			item.m_realTime = realTime;
			item.m_callback = cb;
			item.m_userData = userData;
			m_schedulerContexts.Add(item);

			return true;
		}
		
		
		private void ProcessSchedulerdCallbacks()
		{
			if (m_schedulerContexts == null || m_schedulerContexts.Count == 0)
				return;
			
			//得到已经倒计时完成的列表
			List<SchedulerContext> completedCBs = null;
			float curRealtime = Time.realtimeSinceStartup;

			int i = 0;
			SchedulerContext schedulerContext;
			while (i < m_schedulerContexts.Count)
			{
				schedulerContext = m_schedulerContexts[i];
				//遇到非法的回调
				if (GeneralUtils.IsCallbackValid(schedulerContext.m_callback) == false)
				{
					m_schedulerContexts.RemoveAt(i);
					continue;
				}

				// Real-time entries measure wall time since scheduling. Others add Time.deltaTime
				// each Update, so they slow or stop with Time.timeScale. Example: a 2-second wait
				// at timeScale 0.5 takes about 4 real seconds.
				if (schedulerContext.m_realTime)
				{
					schedulerContext.m_secondsWaited = curRealtime - schedulerContext.m_startTime;
				}
				else
				{
					schedulerContext.m_secondsWaited += Time.deltaTime;
				}
				// Due entries are removed without advancing i, because RemoveAt shifts the next
				// entry into slot i.
				if (schedulerContext.m_secondsWaited >= schedulerContext.m_secondsToWait)
				{
					//得到列表
					if (completedCBs == null)
					{
						completedCBs = new List<SchedulerContext>();
					}
					completedCBs.Add(schedulerContext);
					//... and remove from the main queue after
					m_schedulerContexts.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			// Callbacks fire only after the scan, so one can schedule or cancel timers without
			// disturbing the loop. A timer added here is first checked next Update, and cancelling
			// an entry already collected does not stop it.
			if(completedCBs!=null)
			{
				foreach (var entry in completedCBs)
				{
					schedulerContext = entry;
					schedulerContext.m_callback(schedulerContext.m_userData);
				}
			}

		}
		#endregion


		/// <summary>
		/// Reuses a GUIText on this object if one exists; otherwise it adds one styled as small,
		/// bold, white text anchored to the lower right.
		/// </summary>
		void CreateFps()
		{
			m_fps = new FpsCalculation(true);
			m_fps.RefreshInterval = m_fpsRefreshInterval;
			m_fpsText = GetComponent<GUIText>();
			if (m_fpsText == null)
			{
				m_fpsText = gameObject.AddComponent<GUIText>();
				m_fpsText.alignment = TextAlignment.Left;
				m_fpsText.anchor = TextAnchor.LowerRight;
				m_fpsText.fontSize = 12;
				m_fpsText.fontStyle = FontStyle.Bold;
				m_fpsText.color = Color.white;
			}
			m_fpsText.enabled = true;
		}
	}
}
