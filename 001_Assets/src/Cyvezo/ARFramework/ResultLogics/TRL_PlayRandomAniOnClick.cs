/*
 * After the resource loads, finds a named target under this object, attaches a click listener to
 * one of its colliders, and on each click cross-fades the target's Animator to a state picked at
 * random from a configured list. OnResLoaded resolves the target, its Animator and its collider,
 * then hashes the animation names. onClick uses those hashes and avoids playing the same index
 * twice in a row.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyvezo.Common;
using Cyvezo.ARFramework;

namespace Cyvezo.ARFramework.ResultLogics{
	// 点击某个目标物体，则从给定的Ani列表中随机选择一个Ani进行播放
	public class TRL_PlayRandomAniOnClick:TrackableResultLogicAbstract{

		public string m_targetName;
		public string m_colliderLayerName;
		public List<string> m_animationNames;

		private GameObject m_target;
		private Animator m_targetAnimator;
		/// <summary>
		/// Holds the Animator state hashes of m_animationNames, with null and empty names skipped;
		/// CrossFade is called with these hashes.
		/// </summary>
		List<int> m_breaks;

		/// <summary>
		/// Index of the last played entry; -1 means nothing has played yet, so the first random
		/// pick is never shifted.
		/// </summary>
		int m_lastIndex=-1;

		public TRL_PlayRandomAniOnClick (){}

		protected override void onEnable ()
		{
			base.onEnable ();
		}

		protected override void onDisable ()
		{
			base.onDisable ();
		}

		protected override void OnResLoaded ()
		{
			base.OnResLoaded ();
			if (string.IsNullOrEmpty (m_targetName)) {
				LogWarning ("targetName = null，无法找到目标对象");
				return;
			}

			var t=Trans.FindRecursively(m_targetName);
			if (t == null) {
				LogWarning ("未找到名为{0}的目标对象", m_targetName);
				return;
			}
			m_target = t.gameObject;
			m_targetAnimator=m_target.GetComponent<Animator>();
			if(m_targetAnimator==null){
				LogWarning("不含有Animator组件");
				return;
			}
			// The target's own collider is preferred. Otherwise the first child collider whose
			// layer matches m_colliderLayerName is used, inactive ones included. An unknown layer
			// name yields -1 and matches no collider.
			var cld = m_target.GetComponent<Collider>();
			if (cld == null) {
				var clds=m_target.GetComponentsInChildren<Collider>(true);
				int layer = LayerMask.NameToLayer (m_colliderLayerName);
				for (int i = 0; i < clds.Length; i++) {
					var c=clds[i];
					if(c.gameObject.layer==layer){
						cld=c;
						break;
					}
				}
			}
			
			//获得trigger
			if (cld != null) {
				// A collider that is not a trigger is switched to one at run time, and a warning
				// asks for the change to be saved in the asset.
				if (!cld.isTrigger) {
					cld.isTrigger = true;
					LogWarning (string.Format("Target {0} 上找到的Collider {1} 不是一个Trigger，请手动设置并保存", m_target.name, cld.name));
				}
				// The click handler is attached to the collider's GameObject, which may be a child
				// of the target.
				var tc = UIEventListener.Get(cld.gameObject);
				tc.onClick += this.onClick;
			} else {
				LogWarning (string.Format("avatar {0} 上及其子集上无Collider组件，会导致无法接受点击事件", m_target.name));
			}


			m_breaks = new List<int> ();
			if (m_animationNames != null) {
				for (int i = 0; i < m_animationNames.Count; i++) {
					if(!string.IsNullOrEmpty(m_animationNames[i]))
						m_breaks.Add(Animator.StringToHash(m_animationNames[i]));
				}
			}
		}

		private void onClick(GameObject go){
			// An empty list returns here before reaching Random.Range.
			if (m_breaks.Count == 0) return;
			// A single entry is replayed on every click, with no random draw.
			if (m_breaks.Count == 1) {
				m_targetAnimator.CrossFade(m_breaks[0],0.1f);
			} else {
				// The int overload excludes the upper bound, so every entry can be drawn.
				int index=Random.Range(0,m_breaks.Count);
				// A repeat of the previous pick moves on to the next index and wraps to 0: with 3
				// entries and a last index of 2, a draw of 2 becomes 0.
				if(m_lastIndex==index){
					index++;
					if(index>=m_breaks.Count){
						index=0;
					}
				}
				m_lastIndex=index;

				m_targetAnimator.CrossFade(m_breaks[index],0.1f);
			}
		}
	}
}
