/*
 * Routes animation events from an Animation or Animator to C# handlers registered for one clip
 * name or for every clip. Get finds or adds the listener on the given object or, failing that, on
 * the first descendant that carries either component. Unity delivers each event to _ReceiveEvt by
 * its function name. The clip name is read from the event, and the matching per-clip handler runs
 * first, then every global handler. Storage is created lazily by init, which the public methods
 * and _ReceiveEvt call.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyvezo.Common.Debug;
namespace Cyvezo.Common.Scripts
{
	//--------------------------------------------------
	/// <summary>
	/// AnimationEvent的监听器，注意要把该类挂在Animation或Animator上
	/// 用法：
	/// （1）所有animationClip命名不可以重复
	/// （2）在event中加入func名为 _ReceiveEvt
	/// （3）使用Get方法得到该类实例
	/// （4）调用RegHandler方法注册事件处理
	/// </summary>
	[AddComponentMenu("Cyvezo/AnimationEvent监听器")]
	public class AnimationEventListener : MonoAbstract
	{
		/// <summary>
		/// 处理函数
		/// </summary>
		public delegate void EvtHandler(AnimationEvent evt);

		/// <summary>
		/// 事件方法名
		/// </summary>
		public const string FUNCTION_NAME = "_ReceiveEvt";

		/// <summary>
		/// 与某个GameObject绑定的监听器对象
		/// </summary>
		private Dictionary<string, EvtHandler> m_dic;
		/// <summary>
		/// Global handlers are kept in registration order; Remove drops only the first equal entry.
		/// </summary>
		private List<EvtHandler> m_globalList;

		/// <summary>
		/// 获取
		/// </summary>
		public static AnimationEventListener Get(GameObject go)
		{
			if (go == null) return null;
			AnimationEventListener listener = go.GetComponent<AnimationEventListener>();
			if (listener == null)
			{
				//再次尝试子节点
				Transform target = SearchTarget(go.transform);
				if (target == null)
				{
					CyvezoDebug.LogError("AnimationEventListener.Get():失败，没有找到合适的对象，无法添加AnimationEventListener组件,target=", go.name);
					return null;
				}
				else
				{
					//如果里面已经有绑定了，就直接返回
					listener = target.GetComponent<AnimationEventListener>();
					if (listener == null)
						listener = target.gameObject.AddComponent<AnimationEventListener>();
				}
			}
			return listener;
		}

		/// <summary>
		/// Searches depth-first, checking a node before its children in order, and returns the
		/// first transform that has an Animator or Animation.
		/// </summary>
		private static Transform SearchTarget(Transform target)
		{
			if (target.GetComponent<Animator>() != null || target.GetComponent<Animation>() != null) return target;

			for (int i = 0; i < target.childCount; i++)
			{
				var tf = target.GetChild(i);
				Transform tmp = SearchTarget(tf);
				if (tmp != null) return tmp;
			}
			return null;

		}


		/// <summary>
		/// 若干初始化
		/// </summary>
		private void init()
		{
			if (m_inited) return;
			m_inited = true;

			m_dic = new Dictionary<string, EvtHandler>();
			m_globalList = new List<EvtHandler>();
		}

		/// <summary>
		/// 接收到动画事件
		/// </summary>
		/// <param name="evt"></param>
		private void _ReceiveEvt(AnimationEvent evt)
		{
			init();
			// Handlers are looked up by clip name alone, so clips with the same name on this
			// object share their handlers.
			string animationCipName = string.Empty;

			//计算animationClipName
			if (evt.isFiredByLegacy) animationCipName = evt.animationState.clip.name;
			else if (evt.isFiredByAnimator)
			{
				animationCipName = evt.animatorClipInfo.clip.name;
			}
			else
			{
				LogError("一个动画事件不是FiredByLegacy也不是FiredByAnimator。。奇怪");
				return;
			}

			EvtHandler handler = null;
			//动画专属的
			if (m_dic.TryGetValue(animationCipName, out handler))
			{
				handler(evt);
			}
			//全局
			foreach (var item in m_globalList.ToArray())
			{
				// The loop walks a ToArray copy, so a global handler can register or unregister
				// handlers while it is being called.
				item(evt);
			}
		}

		protected override void onAwake()
		{
			base.onAwake();

			// The listener removes itself when neither component is on its own GameObject.
			Animation anim = GetComponent<Animation>();
			Animator animator = GetComponent<Animator>();
			if (anim == null && animator == null)
			{
				LogError("必须在含有Animation或Animator组件的go上，删除自己");
				Destroy(this);
			}
		}

		protected override void onDestroy()
		{
			Clear();
			m_dic = null;
			m_globalList = null;
			base.onDestroy();
		}


		/// <summary>
		/// 添加监听的全局事件处理
		/// </summary>
		public void RegGlobalHandler(EvtHandler handler)
		{
			if (mDestroyed)
				return;

			if (!GeneralUtils.IsCallbackValid(handler))
			{
				LogWarning("RegGlobalHandler:参数handler = null");
				return;
			}
			init();
			m_globalList.Add(handler);
		}
		/// <summary>
		/// 移除对全局事件的匹配，若不匹配则返回false
		/// </summary>
		public bool UnregGlobalHandler(EvtHandler handler)
		{
			if (mDestroyed)
				return false;
			init();
			return m_globalList.Remove(handler);
		}
		/// <summary>
		/// 增加指定clip的事件处理
		/// </summary>
		public void RegHandler(string clipName, EvtHandler handler)
		{
			if (mDestroyed)
				return;

			if (handler == null)
			{
				LogWarning("RegHandler:参数handler = null");
				return;
			}
			init();
			// Per-clip handlers are combined into one multicast delegate; adding the same handler
			// twice makes it run twice per event.
			EvtHandler old = null;
			if (m_dic.TryGetValue(clipName, out old))
			{
				old += handler;
			}
			else
			{
				old = handler;
			}
			m_dic[clipName] = old;
		}
		/// <summary>
		/// 移除对指定clip事件的处理
		/// </summary>
		public void UnregHandler(string clipName, EvtHandler handler)
		{
			if (mDestroyed)
				return;
			init();
			EvtHandler old = null;
			if (m_dic.TryGetValue(clipName, out old))
			{
				// Delegate subtraction removes the last matching entry; the key is dropped once
				// nothing remains.
				old -= handler;
				if (old == null) m_dic.Remove(clipName);
				else m_dic[clipName] = old;
			}
		}

		/// <summary>
		/// 清理所有指定的clip事件响应
		/// </summary>
		public void ClearHandler(string clipName)
		{
			if (mDestroyed)
				return;
			init();
			m_dic.Remove(clipName);
		}
		/// <summary>
		/// 清除所有响应事件
		/// </summary>
		public void Clear()
		{
			if (mDestroyed)
				return;
			init();
			m_dic.Clear();
			m_globalList.Clear();
		}

		private bool m_inited = false;
	}
}
