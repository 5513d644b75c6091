/*
 * Computes a point at a set distance from one endpoint toward another. Each endpoint is either a
 * GameObject's position plus an offset or, when no object resolves, the offset taken as an
 * absolute position. The direction can be flattened to the horizontal plane before it is scaled.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Transform)]
	[Tooltip("从from指向to的方向上，获得离开from一定距离的位置点。如果from或to为空，则取PosDelta作为位置点计算")]
	public class GetPosBetweenTransforms : FsmStateAction
	{
		public FsmOwnerDefault from;
		public FsmVector3 fromPosDelta;
		public Space fromPosDeltaSpace;
		public FsmOwnerDefault to;
		public FsmVector3 toPosDelta;
		public Space toPosDeltaSpace;
		public FsmFloat distance;

		[Tooltip("true则忽略世界Y上的差别，使方向向量的Y=0")]
		public FsmBool ignoreY;

		[ActionSection("Result")]
		[UIHint(UIHint.Variable)]
		public FsmVector3 resultPos;

		public override void Reset()
		{
			from = null;
			fromPosDelta = Vector3.zero;
			fromPosDeltaSpace = Space.World;
			to = null;
			toPosDelta = Vector3.zero;
			toPosDeltaSpace = Space.World;
			distance = 1.0f;
			ignoreY = false;
			resultPos = null;
		}

		public override void OnEnter()
		{
			getResult();
			Finish();
		}

		void getResult()
		{
			Vector3 fromPos = Vector3.zero, toPos = Vector3.zero, dir = Vector3.zero;

			var go = Fsm.GetOwnerDefaultTarget(from);
			if(go == null)
			{
				fromPos = fromPosDelta.Value;
			}
			else if(fromPosDeltaSpace == Space.World)
			{
				fromPos = go.transform.position + fromPosDelta.Value;
			}
			else if(fromPosDeltaSpace == Space.Self)
			{
				// TransformPoint treats the delta as local coordinates, so the object's rotation
				// and scale affect the offset.
				fromPos = go.transform.TransformPoint(fromPosDelta.Value);
			}

			go = Fsm.GetOwnerDefaultTarget(to);
			if(go == null)
			{
				toPos = toPosDelta.Value;
			}
			else if(toPosDeltaSpace == Space.World)
			{
				toPos = go.transform.position + toPosDelta.Value;
			}
			else if(toPosDeltaSpace == Space.Self)
			{
				toPos = go.transform.TransformPoint(toPosDelta.Value);
			}

			Log(string.Format("from {0} to {1}", fromPos, toPos));

			dir = toPos - fromPos;
			if(ignoreY.Value)
			{
				dir.y = 0;
			}
			// Normalizing makes distance exact: from (0,0,0) to (3,4,0) with distance 1 gives dir
			// (0.6,0.8,0) and result (0.6,0.8,0). When both points coincide, Unity's Normalize
			// yields a zero vector, so the result is fromPos.
			dir.Normalize();
			Log("dir=" + dir);
			// The distance is not clamped to the gap between the points, so values larger than
			// that gap place the result beyond to.
			resultPos.Value = fromPos + dir * distance.Value;
			Log("r = " + resultPos.Value);
		}
	}
}
