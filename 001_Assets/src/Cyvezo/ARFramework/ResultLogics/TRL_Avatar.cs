/*
 * After the result resource loads, finds the avatar by name anywhere under the loaded object and
 * collects the trigger colliders used for touch. It checks the avatar itself first. Then, if a
 * touch collider name is set, it checks every descendant of the avatar that has that name. Only
 * colliders marked as triggers are kept, and Avatar and AvatarColliders expose the results until
 * onDestroy drops them.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyvezo.Common;


namespace Cyvezo.ARFramework.ResultLogics{
	public class TRL_Avatar : TrackableResultLogicAbstract
	{
		public string m_avatarName;
		public string m_touchColliderName;

		GameObject m_avatar;
		List<Collider> m_avatarColliders;

		public TRL_Avatar ()
		{
		}

		protected override void onDestroy ()
		{
			m_avatar = null;
			if(m_avatarColliders!=null){
				m_avatarColliders.Clear();
				m_avatarColliders=null;
			}
			base.onDestroy ();
		}

		public GameObject Avatar{
			get{
				return m_avatar;
			}
		}

		public List<Collider> AvatarColliders{
			get{
				return m_avatarColliders;
			}
		}

		protected override void OnResLoaded ()
		{
			base.OnResLoaded ();

			var avatarTrans = ResGo.transform.FindRecursively (m_avatarName);
			if (avatarTrans == null) {
				LogError ("未找到名为 {0} 的avatar",m_avatarName);
				return;
			}
			m_avatar = avatarTrans.gameObject;

			// The avatar's own collider counts too, so the list can be non-empty even when no
			// named touch colliders exist.
			TryGetCollider(m_avatar);

			if (!string.IsNullOrEmpty(m_touchColliderName)) {
				var touchColliderTrans = avatarTrans.FindAllRecursively(m_touchColliderName);
				if (touchColliderTrans == null || touchColliderTrans.Count == 0) {
					LogWarning ("未找到名为 {0} 的avatar下的TouchCollider,Touch效果将失效",m_touchColliderName);
				} else {
					for (int i = 0,iMax=touchColliderTrans.Count; i < iMax; i++) {
						TryGetCollider(touchColliderTrans[i].gameObject);
					}
				}
			}
			// TryGetCollider creates the list lazily, so it stays null when no trigger is found;
			// both null and empty mean touch will not work.
			if (m_avatarColliders == null || m_avatarColliders.Count == 0) {
				LogWarning ("没有找到TouchCollider，Touch效果将失效!");
			}
		}

		void TryGetCollider(GameObject go){
			var cld = go.GetComponent<Collider>();
			// Colliders that are not triggers are skipped without a warning.
			if (cld != null && cld.isTrigger) {
				if (m_avatarColliders == null) {
					m_avatarColliders = new List<Collider>();
				}
				m_avatarColliders.Add(cld);
			}
		}
	}
}
