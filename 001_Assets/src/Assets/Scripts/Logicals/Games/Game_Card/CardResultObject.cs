/*
 * Drives a tracked card's result object through a PlayMaker state machine found on the same
 * GameObject. On awake, init looks the FSM up once and disables it. When resources load,
 * _ResLoaded re-enables the FSM and takes the first Animator on the avatar layer as the avatar.
 * SetAvatar writes that avatar into the FSM's "_target" variable and hooks a click on its collider
 * that sends "ON CLICK". _ResLoaded also prepares a looping background AudioSource, which the
 * tracking callbacks play when the card is found and stop when it is lost. Event, photo-mode entry
 * and photo-mode exit all forward event names to the same FSM.
 */
using System;
using Assets.Scripts.Defines;
using Cyvezo.ARFramework;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	/// <summary>
	/// 卡片AR逻辑
	/// </summary>
	public class CardResultObject : TrackableResultObject
	{
		private const string PMEVENT_ONCLICK = "ON CLICK";//点击对象的事件
		private const string BGM_GO = "_BGM_";//用于存放音频的Go

		/// <summary>
		/// Stays null if init finds no PlayMakerFSM; after that, every event send and the "_target"
		/// assignment are skipped.
		/// </summary>
		private PlayMakerFSM m_fsm;

		private bool m_inited = false;//init的标志量

		private AudioSource m_BGMAudio;

		//==========================================================================================
		//界面上动画的角色相关
		//==========================================================================================
		private GameObject m_avatar;//动画角色对象
		private Animator m_avatarAnimator;//其带有的Animator

		private Collider m_avatarCollider;//启用点击事件的角色的Collider

		protected override void onAwake()
		{
			base.onAwake();
			init();
		}

		protected override void onDestroy()
		{
			base.onDestroy();
		}

		//======================================
		//属性接口
		//======================================
		public GameObject Avatar { get { return m_avatar; } }
		public Animator AvatarAnimator { get { return m_avatarAnimator; } }
		/// <summary>
		/// Reads through m_avatarCollider, so it is only usable after SetAvatar has found a
		/// collider; before loading, or after _OnClearRes, that field is null.
		/// </summary>
		public GameObject AvatarCollider { get { return m_avatarCollider.gameObject; } }

		//======================================
		//外部调用接口
		//======================================
		public void Event(string evtName)
		{
			evt(evtName);
		}

		//======================================
		//重载内置方法
		//======================================
		//资源清除
		protected override void _OnClearRes()
		{
			// Once these are cleared, Avatar and AvatarAnimator return null until the next
			// _ResLoaded picks a new avatar.
			m_avatar = null;
			m_avatarCollider = null;
			m_avatarAnimator = null;
			m_BGMAudio = null;
			base._OnClearRes();
		}

		protected override void _ResLoaded()
		{
			base._ResLoaded();

			// init returns at once after its first run, so this only matters if the guard was not
			// yet set; it makes sure m_fsm has been looked up before the enable below.
			init();

			//打开状态机的初始化
			if (m_fsm != null)
				m_fsm.enabled = true;

			//avatar具体选择
			bool found = false;
			// Passing true includes inactive children; the first Animator on the avatar layer wins
			// and any later ones are ignored.
			foreach (Animator animator in ResGo.GetComponentsInChildren<Animator>(true))
			{
				if (animator.gameObject.layer == LayerManager.AvatarLayer)
				{
					SetAvatar(animator);
					found = true;
					break;
				}
			}

			if (!found)
				LogError("资源Go {0} 中未找到Layer=Avatar的对象", ResGo.name);

			m_BGMAudio = SearchNode<AudioSource>(BGM_GO);
			if (m_BGMAudio == null)
			{
				LogError("未找到名为{0}的背景音乐节点", BGM_GO);
			}
			else
			{
				//restore the initial settings
				m_BGMAudio.playOnAwake = false;
				// Looping fits a track meant to keep playing for as long as the card stays
				// tracked.
				m_BGMAudio.loop = true;
			}
		}

		//跟踪到之后开始播放自定义的BGM
		protected override void _OnTrackingFound()
		{
			base._OnTrackingFound();
			Assets.Scripts.Sys.Sounds.SoundUtils.Play(m_BGMAudio);
		}

		//丢失之后停止播放自定义的BGM
		protected override void _OnTrackingLost()
		{
			base._OnTrackingLost();
			Assets.Scripts.Sys.Sounds.SoundUtils.Stop(m_BGMAudio);
		}

		//======================================
		//拍照模式
		//======================================
		private const string PMEVENT_ENTER_PHOTO = "ENTER PHOTO";
		private const string PMEVENT_LEAVE_PHOTO = "LEAVE PHOTO";
		public	virtual void OnEnterPhotoMode()
		{
			Event(PMEVENT_ENTER_PHOTO);
		}

		public	virtual void OnLeavePhotoMode()
		{
			Event(PMEVENT_LEAVE_PHOTO);
		}

		private void init()
		{
			// The flag is set before the lookup, so a missing FSM is reported once and never
			// searched for again.
			if (m_inited)
				return;
			m_inited = true;

			//获取相关的组件 & Action
			m_fsm = GetComponent<PlayMakerFSM>();
			if (m_fsm == null)
			{
				LogError("必须含有PlayMakerFSM组件!!");
				return;
			}
			// With RestartOnEnable on and the FSM disabled here, the enable in _ResLoaded starts
			// the machine from its start state only once the avatar and audio nodes exist.
			m_fsm.Fsm.RestartOnEnable = true;

			//关闭状态机的初始化
			m_fsm.enabled = false;
		}

		/// <summary>
		/// 触发Event的便捷接口
		/// </summary>
		private void evt(string evtName)
		{
			// Without an FSM, events are dropped without any message.
			if (m_fsm != null)
				m_fsm.SendEvent(evtName);
		}

		/// <summary>
		/// 点击avatar 之后的回调
		/// </summary>
		private void onClick(GameObject go)
		{
			evt(PMEVENT_ONCLICK);
		}

		/// <summary>
		/// 设置创建的动画角色
		/// </summary>
		private void SetAvatar(Animator avatarAnimator)
		{
			//set avatar
			m_avatarAnimator = avatarAnimator;
			m_avatar = avatarAnimator.gameObject;

			//设置已经创建好的Avatar到对应的Fsm参数中
			var fsmVar = m_fsm != null ? m_fsm.FsmVariables.FindFsmGameObject("_target") : null;
			if (fsmVar != null)
				fsmVar.Value = m_avatar;
			else
				LogWarning("其PM中未找到参数名= {0} 的变量,无法设置其Avatar", "_target");

			//find the 1st Collider on the avatar
			m_avatarCollider = m_avatar.GetComponent<Collider>();
			if (m_avatarCollider == null)
			{
				foreach (Collider collider in m_avatar.GetComponentsInChildren<Collider>(true))
				{
					if (collider.gameObject.layer == LayerManager.AvatarLayer)
					{
						m_avatarCollider = collider;
						break;
					}
				}
			}

			//监测角色响应的collider
			if (m_avatarCollider != null)
			{
				// The collider is made a trigger at runtime only; the warning asks for the asset
				// itself to be changed so this step is not needed.
				if (!m_avatarCollider.isTrigger)
				{
					m_avatarCollider.isTrigger = true;
					LogWarning("avatar {0} 上找到的Collider {1} 不是一个Trigger，请手动设置并保存", avatarAnimator.name, m_avatarCollider.name);
				}

				// A click on the collider's object calls onClick, which forwards PMEVENT_ONCLICK
				// to the FSM.
				var ev = UIEventListener.Get(m_avatarCollider.gameObject);
				ev.onClick += onClick;
			}
			else
				LogWarning("avatar {0} 上及其子集上无Collider组件，会导致无法接受点击事件", avatarAnimator.name);
		}
	}
}
