/*
 * Moves one transform onto a reference transform, optionally copying its rotation, then applies a
 * position offset in world or local space, once or every frame. A static Align lets other code
 * reuse the same logic, with the world origin standing in when there is no reference.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Transform)]
	public class TransformAlign : FsmStateAction
	{
		[Tooltip("参照物，如果为空则以世界原点为参照")]
		public FsmOwnerDefault refGo;
		[RequiredField]
        public FsmOwnerDefault targetGo;
		[Tooltip("对齐后的位置偏移")]
		public FsmVector3 posDelta;
		[Tooltip("位置偏移的相对空间")]
		public Space posDeltaSpace;
		[Tooltip("是否包括旋转的对齐")]
		public bool includeRotation;
		public bool everyFrame;

		public override void Reset()
		{
			refGo = null;
			targetGo = null;
			posDelta = null;
			posDeltaSpace = Space.World;
			includeRotation = true;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoAlign();

			if(!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoAlign();
		}

		/// <summary>
		/// Convenience overload with no offset; the Self space has no effect because the delta is
		/// zero.
		/// </summary>
		public static void Align(Transform target, Transform reference, bool includeRotation)
		{
			Align(target, reference, includeRotation, Vector3.zero, Space.Self);
		}

		public static void Align(Transform target, Transform reference, bool includeRotation, Vector3 posDelta, Space deltaSpace)
		{
			//如果都是自己，则返回
			if(reference == target)
			{
				return;
			}
			
			// 如果参照物是null，则目标点以世界原点计算
			if(reference == null)
			{
				// With no reference, the offset is used directly as a world position and
				// deltaSpace is ignored.
				if(includeRotation)
				{
					target.rotation = Quaternion.identity;
				}
				target.position = posDelta;
			}
			else
			{
				//先移动目标物到参照物点上
				target.position = reference.position;
				//如果需要的话移动目标物的旋转到参照物点上
				if(includeRotation)
				{
					target.rotation = reference.rotation;
				}
				//加上位置偏移
				if(deltaSpace == Space.World)
				{
	                target.position += posDelta;
				}
				else
				{
					// localPosition is relative to the target's own parent, so a Self offset is
					// applied in the parent's space, not the reference's.
					target.localPosition += posDelta;
				}
			}
		}

		private void DoAlign()
		{
			var go = Fsm.GetOwnerDefaultTarget(targetGo);
			if(go == null)
			{
				return;
			}
			Transform target = go.transform;
			Transform reference = null;
			go = Fsm.GetOwnerDefaultTarget(refGo);
			if(go != null)
			{
				reference = go.transform;
			}

			// A None posDelta is treated as a zero offset.
			Align(target, reference, includeRotation, posDelta.IsNone ? Vector3.zero : posDelta.Value, posDeltaSpace);
		}
	}
}
