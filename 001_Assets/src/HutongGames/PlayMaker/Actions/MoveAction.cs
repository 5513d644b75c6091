 /*
  * Drives a CharacterController toward a target point every frame while the state is active,
  * firing reachedEvent and finishing once within finishDistance. The target is toPos on its own,
  * or toPos offset from the to object's position. Each update recomputes the direction, moves the
  * controller with speed plus a downward gravity offset, and can turn the object toward the
  * target. A missing object or controller fires canNotReachEvent and skips the move.
  */
 using HutongGames.PlayMaker;
using UnityEngine;

 namespace HutongGames.PlayMaker.Actions
 {
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("使用CharacterController进行移动的Action")]
	public class MoveAction : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(CharacterController))]
		public FsmOwnerDefault gameObject;
		[Tooltip("目标位置参考物，如为null则以toPos作为目标点，如not null,则toPos为相对to的位置")]
		public FsmGameObject to;
        public FsmVector3 toPos;
        public FsmFloat speed;
		[Tooltip("Movement vector is defined in units per second. Makes movement frame rate independent.")]
		public FsmBool perSecond;
		public FsmFloat gravity;
		[Tooltip("是否面向")]
		public FsmBool orientation;
		[Tooltip("控制面向时是否forward为前，否则back为前")]
		public FsmBool isForward;
		[Tooltip("面向时的旋转速度")]
		public FsmFloat rotationSpeed;
		public FsmFloat finishDistance;
		public FsmEvent reachedEvent;
		public FsmEvent canNotReachEvent;
		/// <summary>
		/// Cached per target: GetComponent runs only when the resolved GameObject differs from
		/// _previousGo, not every frame.
		/// </summary>
		private CharacterController _controller;
		private GameObject _previousGo;

		public override void Reset ()
		{
			gameObject = null;
			to = null;
			toPos = null;
			speed = 1;
			perSecond = true;
			gravity = 10;
			orientation = false;
			isForward = true;
			rotationSpeed = 1;
			finishDistance = 0.1f;
			reachedEvent = null;
			canNotReachEvent = null;
			_previousGo = null;
			_controller = null;
		}

		public override void OnUpdate ()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go == null)
			{
				Debug.LogWarning("gameObject = null, Trigger CanNotReachEvent");
				Fsm.Event(canNotReachEvent);
				return;
			}

			if(go != _previousGo)
			{
				_controller = go.GetComponent<CharacterController>();
				_previousGo = go;
			}

			if(_controller == null)
			{
				Debug.LogWarning("CharacterController component = null, Trigger CanNotReachEvent");
				Fsm.Event(canNotReachEvent);
				return;
			}

			Vector3 targetPos = (to.IsNone || to.Value == null) ? toPos.Value : to.Value.transform.position + toPos.Value;
			Vector3 currPos = go.transform.position;

			Vector3 posDelta = targetPos - currPos;
			float distance = posDelta.magnitude;

			// Checked before moving, so an object already inside finishDistance never moves; the
			// comparison is strict, so a distance exactly equal to finishDistance still moves.
			if(distance < finishDistance.Value)
			{
				Fsm.Event(reachedEvent);
				Finish();
				Debug.Log("Reach");
				return;
			}

			Vector3 velocity = posDelta.normalized * speed.Value;

			if(perSecond.Value)
			{
				velocity *= Time.deltaTime;
			}

			// Gravity is always scaled by deltaTime, even when perSecond is off, and is a fixed
			// drop each frame rather than an accumulating fall: with speed 2, gravity 10 and
			// deltaTime 0.02, the step is 0.04 toward the target and 0.2 down.
			velocity.y -= gravity.Value * Time.deltaTime;

			_controller.Move(velocity);

			if(orientation.Value)
			{
				if(isForward.Value)
				{
					go.transform.forward = Vector3.RotateTowards(go.transform.forward, posDelta,
					                                             rotationSpeed.Value * Time.deltaTime, float.MaxValue);
				}
				else
				{
					// For a backward-facing object, -forward is rotated toward the target and then
					// negated, so the back ends up pointing at the target.
					go.transform.forward = -Vector3.RotateTowards(-go.transform.forward, posDelta,
					                                              rotationSpeed.Value * Time.deltaTime, float.MaxValue);
				}
			}
		}
	}
 }
