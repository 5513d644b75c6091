/*
 * Copies the texture reference from tex into the texVariable variable, once on entry or every
 * frame when everyFrame is set, so the variable tracks changes to the source.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// 拷贝Tex引用的Action
	/// </summary>
	[ActionCategoryAttribute(ActionCategory.Material)]
	[Tooltip("Sets the value of a Tex Variable.")]
	public class SetTexValue : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmTexture texVariable;
		
		[RequiredField]
		public FsmTexture tex;
		public bool everyFrame;

		public override void Reset ()
		{
			texVariable = null;
			tex = null;
			everyFrame = false;
		}

		public override void OnEnter ()
		{
			DoSetTexValue();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate ()
		{
			DoSetTexValue();
		}
		
		void DoSetTexValue ()
		{
			// The check is on the FsmTexture wrapper, not its value; a null texture is copied
			// through as null.
			if(texVariable != null)
			{
				texVariable.Value = tex.Value;
			}
		}	
	}
}
