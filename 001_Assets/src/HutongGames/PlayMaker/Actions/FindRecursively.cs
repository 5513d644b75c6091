/*
 * Searches the hierarchy under root for a child with the given name, using the FindRecursively
 * Transform extension, and stores the found GameObject in result.
 */
using Cyvezo.Common;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Transform)]
	[Tooltip("在某个Transform节点上，递归查找名字相符的子节点")]
	public class FindRecursively : FsmStateAction
	{
		[Tooltip("The target GameObject to find")]
		public FsmOwnerDefault root;

		[Tooltip("要找的名字")]
		public FsmString name;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject result;


		public override void Reset()
		{
			root = null;
			name = string.Empty;
			result = null;
		}

		public override void OnEnter()
		{
			doFind();
			Finish();
		}

		void doFind()
		{
			var go = Fsm.GetOwnerDefaultTarget(root);
			// A missing root or empty name returns early and leaves result unchanged; a search
			// that finds nothing sets result to null.
			if(go == null)
			{
				return;
			}
			if(string.IsNullOrEmpty(name.Value))
			{
				return;
			}
			var tf = go.transform.FindRecursively(name.Value);
			result.Value = (tf == null) ? null : tf.gameObject;
		}
	}
}
