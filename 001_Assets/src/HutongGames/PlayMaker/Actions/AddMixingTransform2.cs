/*
 * Three PlayMaker actions act once on entering their state and then finish at once: one adds or
 * removes a mixing transform on a named animation state, one writes a clip's length into a float
 * variable, and one poses an object at a given animation time. Each quietly does nothing when its
 * target object, component, state or clip cannot be found.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Animation)]
	[Tooltip("和AddMixingTransform类似，但提供的是具体Transform对象")]
	public class AddMixingTransform2 : FsmStateAction
	{
		#region

		[Tooltip ("The GameObject playing the animation.")]
		[RequiredField]
		[CheckForComponent (typeof(Animation))]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint (UIHint.Animation)]
		[Tooltip ("The name of the animation to mix. NOTE: The animation should already be added to the Animation Component on the GameObject.")]
		public FsmString animationName;

		[RequiredField]
		[Tooltip ("The mixing transform.")]
		public FsmGameObject transform;

		[Tooltip ("是增加还是移除，true是增加")]
		public FsmBool add;

		[Tooltip ("If recursive is true all children of the mix transform will also be animated.")]
		public FsmBool recursive;

		#endregion


		public override void Reset()
		{
			gameObject = null;
			animationName = string.Empty;
			transform = null;
			// By default the action adds, and children of the mixing transform are included.
			add = true;
			recursive = true;
		}

		public override void OnEnter()
		{
			DoAddMixingTransform ();
			Finish ();
		}

		void DoAddMixingTransform()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go == null || go.GetComponent<Animation> () == null) {
				return;
			}
			// The indexer looks up the state by name and gives null when the Animation component
			// holds no clip with that name.
			AnimationState anim = go.GetComponent<Animation> () [animationName.Value];
			if (anim == null) {
				return;
			}
			if (transform.IsNone || transform.Value == null) {
				return;
			}


			// When add is false, recursive is ignored, because removal takes only the transform.
			if(add.Value)
				anim.AddMixingTransform(transform.Value.transform, recursive.Value);
			else
				anim.RemoveMixingTransform (transform.Value.transform);
		}
		
	}

	[ActionCategory(ActionCategory.Animation)]
	[Tooltip ("Get an Animation Clip's length")]
	public class GetAnimationClipLength : FsmStateAction
	{
		[RequiredField]
		[Tooltip ("The target Animation Clip")]
		[ObjectType (typeof(AnimationClip))]
		public FsmObject animationClip;

		[ActionSection ("Result")]
		[UIHint (UIHint.Variable)]
		public FsmFloat length;
		
		
		public override void Reset ()
		{
			animationClip = null;
			length = null;
		}
		
		public override void OnEnter ()
		{
			DoGet ();
			Finish ();
		}
		
		void DoGet ()
		{
			if (animationClip == null) {
				return;
			}
			// The cast gives null when the object is not an AnimationClip, so length is then left
			// unchanged.
			var clip = animationClip.Value as AnimationClip;
			if (clip == null) {
				return;
			}
			length.Value = clip.length;
		}
	}

    [ActionCategory(ActionCategory.Animation)]
    public class SampleAnimation:FsmStateAction
    {
		[RequiredField]
		[CheckForComponent (typeof(Animation))]
		public FsmOwnerDefault gameObject;
		[Tooltip("要采样的目标动画")]
		[UIHint(UIHint.Animation)]
		public FsmString animName;
		public FsmFloat time;
		public bool normalized=false;

        public override void Reset()
        {
			gameObject = null;
			animName = null;
			time=null;
			normalized=false;
        }

		public override void OnEnter()
		{
			DoSample ();
			Finish ();
		}
		void DoSample()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null||animName.IsNone||string.IsNullOrEmpty(animName.Value))
			{
				return;
			}
			var anim = go.GetComponent<Animation>();
			if(anim==null)
			{
				return;
			}
			AnimationState targetAnim = anim[animName.Value];
			if (targetAnim == null) 
			{
				LogWarning ("Missing animation: " + animName.Value);
				return;
			}
			// With normalized set, time is a fraction of the clip: on a 2-second clip, 0.5 gives
			// the same pose as time 1.0 when unnormalized.
			if (normalized)
			{
				targetAnim.normalizedTime = time.Value;
			}
			else
			{
				targetAnim.time = time.Value;
			}

			// The state is enabled only around Sample so the pose is applied, then disabled so the
			// animation does not keep playing.
			targetAnim.enabled=true;

			//smpale需要animation.sample才会实际应用播放状态
			anim.Sample();
			targetAnim.enabled=false;
			Debug.Log("finish sample");
		}
    }
}
