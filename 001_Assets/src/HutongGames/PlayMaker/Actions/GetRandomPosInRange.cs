/*
 * Writes a position produced by CyvezoMath.GetRandomPosInRange from the center and the min and
 * max range into storeResult, once on entry or every frame when everyFrame is set.
 */
using UnityEngine;
using Cyvezo.Common;

namespace HutongGames.PlayMaker.Actions 
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("以一个位置为中心，得到一个圆环内的随机点")]
	public class GetRandomPosInRange : FsmStateAction 
	{
        public FsmVector3 centerPos;
		public FsmFloat minRange;
		public FsmFloat maxRange;
		public bool everyFrame;
		[UIHint(UIHint.Variable)]
		public FsmVector3 storeResult;

		public override void Reset()
		{
			centerPos = new Vector3(0f, 0f, 0f);
			minRange = 0f;
			maxRange = 10f;
			everyFrame = false;
		}

		public override void OnEnter() 
		{
            doIt();

			if (!everyFrame)	
			{
				Finish();
			}
		}

		public override void OnUpdate() 
		{
		    doIt();
		}

        private void doIt()
        {
            // A new value is drawn on each call, so with everyFrame the stored position changes
            // every frame.
            storeResult.Value = CyvezoMath.GetRandomPosInRange(centerPos.Value, minRange.Value, maxRange.Value);
        }
	}
}
