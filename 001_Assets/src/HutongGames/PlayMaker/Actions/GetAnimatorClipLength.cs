/*
 * On entering the state, reads the owner's Animator controller clips, writes each clip's length
 * into the float slot paired by index with a matching requested name, warns for any requested name
 * no clip matched, and finishes at once.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Animator")]
	[Tooltip("得到Animator中Controller中的所有clips的长度")]
	public class GetAnimatorClipLength : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The target. An Animator component is required")]
		public FsmOwnerDefault gameObject;

		
		/// <summary>
		/// The name at index i fills clipLengths[i], so clipLengths needs at least as many entries
		/// as clipNames.
		/// </summary>
		[CompoundArray("结果", "动画clip名", "长度")]
        public FsmString[] clipNames;

		[UIHint(UIHint.Variable)]
		public FsmFloat[] clipLengths;

		public override void Reset()
		{
			gameObject = null;
			clipNames = new FsmString[] {string.Empty};
			clipLengths = new FsmFloat[] {0};
		}

		public override void OnEnter()
		{
			GetLengths();

			Finish();
		}

		void GetLengths()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
			var animator = go.GetComponent<Animator>();
			if(animator == null)
			{
				return;
			}
			var controller = animator.runtimeAnimatorController;
			if (controller == null)
			{
				return;
			}
			// A missing target, Animator, controller or name list exits silently, leaving the
			// lengths unchanged and logging nothing.
			if(clipNames == null || clipNames.Length == 0)
			{
				return;
			}
			var clips = controller.animationClips;
			if (clips == null || clips.Length == 0)
			{
				return;
			}
			
			var clipNameStrs = new List<string>();
			foreach (var clipName in clipNames)
			{
				clipNameStrs.Add(clipName.Value);
			}
			
			var setClipNameStrs = new List<string>();
			foreach (var clip in clips)
			{
				// IndexOf takes the first match, so a name requested twice fills only its first
				// slot.
				var index = clipNameStrs.IndexOf(clip.name);
				if (index != -1)
				{
					clipLengths[index].Value = clip.length;
					setClipNameStrs.Add(clip.name);
				}
			}
			
			foreach (var str in clipNameStrs)
			{
				if (!setClipNameStrs.Contains(str))
				{
					LogWarning(string.Format("在go({0})上未找到名为{1}的clip", go.name, str));
				}
			}
		}
	}
}
