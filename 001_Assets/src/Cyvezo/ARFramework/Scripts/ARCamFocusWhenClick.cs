/*
 * Asks the configured AR SDK to refocus the camera whenever a new touch begins; onStart logs an
 * error and disables the component when ARManager has no SDK.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.ARFramework.Scripts{
	/// <summary>
	/// 点击屏幕时，摄像机进行重新聚焦( 主要对基于摄像机进行开发的SDK有效，例如Vuforia)
	/// </summary>
	public class ARCamFocusWhenClick:MonoAbstract{
		protected override void onStart ()
		{
			base.onStart ();
			if (Singleton<ARManager>.Instance.Sdk == null) {
				LogError ("没有配置ARSdk，无法开启该功能");
				enabled = false;
				return;
			}
		}

		protected override void onUpdate ()
		{
			base.onUpdate ();
			//点击屏幕，进行聚焦
			if (Input.touchCount > 0) {
				// Only the Began phase of the first touch triggers a focus, so holding or moving a
				// finger does not refocus every frame.
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					Singleton<ARManager>.Instance.Sdk.TriggerFocus();
				}
			}
		}
	}
}
