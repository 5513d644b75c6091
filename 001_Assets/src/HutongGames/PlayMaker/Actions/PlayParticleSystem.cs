/*
 * Plays the ParticleSystem on the target GameObject, optionally including child systems, then
 * finishes. A missing object or component finishes silently without playing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Camera)]
	[Tooltip("播放一个已经设置好的ParticleSystem")]
	public class PlayParticleSystem : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(ParticleSystem))]
		public FsmOwnerDefault gameObject;
		public bool withChildren;

		public override void Reset()
		{
			gameObject = null;
			withChildren = true;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go == null)
			{
				Finish();
				return;
			}
			var boss = go.GetComponent<ParticleSystem>();
			if(boss == null)
			{
				Finish();
				return;
			}
			boss.Play(withChildren);
			Finish();
		}
	}
}
