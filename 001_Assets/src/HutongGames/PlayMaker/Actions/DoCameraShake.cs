/*
 * On state entry, triggers a camera shake by passing the configured shake data to
 * CameraShake.Shake. Null data does nothing.
 */
using UnityEngine;
using Cyvezo.Common;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// 让相机做震动效果
	/// </summary>
	[ActionCategory(ActionCategory.Camera)]
	[Tooltip("使用Qka.Common.CameraShake组件进行摄像机震动效果")]
	public class DoCameraShake : FsmStateAction
	{
		[RequiredField]
		public CameraShake.ShakeData shakeData;

		public override void Reset()
		{
			shakeData = null;
		}

		public override void OnEnter()
		{
			if(shakeData != null)
			{
				CameraShake.Shake(shakeData);
			}
			Finish();
		}
	}
}
