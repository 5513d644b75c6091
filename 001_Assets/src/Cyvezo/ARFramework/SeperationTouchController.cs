/*
 * Drives touch manipulation of a detached result object. A one-finger drag on its colliders moves
 * its centre across the screen, a one-finger swipe elsewhere turns it and tilts the camera rig, a
 * two-finger pinch scales it, and a double tap on the screen restores the start pose. Start saves
 * the centre's local pose and the camera's local position, sets start targets, subscribes drag
 * events and runs a per-frame coroutine on MainThread. Stop unsubscribes, restores the saved
 * values and ends the coroutine. Input handlers only write target values, and the coroutine eases
 * the transforms toward them each frame.
 */
using UnityEngine;
using System.Collections;
using Cyvezo.Common;

namespace Cyvezo.ARFramework{
	public class SeperationTouchController{
		Coroutine m_coroutine;
		TrackableResultObject m_target;
		ITouchControlParam m_targetParam;
		ITouchControlGlobalParams m_globalParams;
		Transform m_controlTrans;//m_target.Center


		/// <summary>
		/// Local pose of the centre and local position of the camera, captured by Start and written
		/// back by Stop.
		/// </summary>
		Vector3 m_savedLocalPos;
		Quaternion m_savedLocalRotation;
		Vector3 m_savedLocalScale;
		Vector3 m_savedCamLocalPosition;

		bool m_onDrag;
		bool	m_twoTouch;

		Camera m_cam;
		/// <summary>
		/// Parent of the camera: its rotation gives the up/down orbit, and its position follows the
		/// target's CameraRootPosition.
		/// </summary>
		Transform m_rootForCam;

		bool m_started;
		bool m_paused;

		/// <summary>
		/// These targets are written by input and ResetToStart and are never applied directly; the
		/// coroutine moves the real transforms toward them.
		/// </summary>
		float m_targetSize;
		Quaternion  m_targetCamRotation;
		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		/// <summary>
		/// Two taps form a double tap when the second ends within 0.35 seconds of the first,
		/// measured in real time.
		/// </summary>
		const float DOUBLECLICK_CHECKINTERVAL=0.35f;
		float m_screenDoubleClick_PrevClickTime;
		bool m_screenDoubleClick_Start;
		Vector2 m_screenDoubleClick_PrevPos;

		public SeperationTouchController (ITouchControlGlobalParams param)
		{
			m_globalParams = param;

			// Uses the AR SDK camera when one is available, otherwise Camera.main; with neither,
			// an error is logged and the camera root stays unset.
			if (Singleton<ARManager>.HasInstance && Singleton<ARManager>.Instance.Sdk != null) {
				m_cam = Singleton<ARManager>.Instance.Sdk.Camera;
			}
			if (m_cam == null) {
				m_cam=Camera.main;
			}
			if (m_cam == null) {
				CyvezoDebug.LogError ("GalleryTouchControl错误：mainCamera=null");
				return;
			}
			m_rootForCam = m_cam.transform.parent;

		}

		static Quaternion GetStartTargetRotation ( float angleDelta)
		{
			// Yaw around world up, offset by 180 degrees: an angleDelta of 30 gives 210 degrees.
			return Quaternion.AngleAxis (180f + angleDelta , Vector3.up);
		}


	

		public void Dispose(){
			Stop ();
			m_globalParams = null;

			m_target = null;
			m_targetParam = null;
			m_controlTrans = null;


			m_cam = null;
			m_rootForCam = null;
		}


		public void Start (TrackableResultObject target)
		{
			// A repeated Start without a Stop is ignored, so the pose saved for the first target
			// is not overwritten.
			if (m_started) {
				CyvezoDebug.LogWarning ("GalleryTouchControl：已经开始，请先调用Stop()");
				return;
			}
			m_started = true;
			m_paused = false;

			m_onDrag = false;
			m_twoTouch = false;
			m_target = target;

			m_targetParam=m_target;
			m_controlTrans = target.Center;

			m_savedLocalPos=m_controlTrans.localPosition;
			m_savedLocalRotation= m_controlTrans.localRotation;
			m_savedLocalScale = m_controlTrans.localScale;

			m_savedCamLocalPosition = m_cam.transform.localPosition;
			// The camera root's scale is set to one here and is not part of the state that Stop
			// restores.
			m_rootForCam.localScale = Vector3.one;

			ResetToStart();

			SubscribeEvent ();
			// StartCoroutine stops any running loop first, so only one update loop runs at a time.
			StartCoroutine (UpdateTargetCoroutine());
		}
		public void Stop ()
		{
			if (!m_started)
				return;
			m_started = false;
			// Restoring and clearing happen only when a centre was set; the coroutine is stopped
			// either way.
			if (m_controlTrans != null) {
				UnsubscribeEvent ();

				m_controlTrans.localPosition = m_savedLocalPos;
				m_controlTrans.localScale = m_savedLocalScale;
				m_controlTrans.localRotation = m_savedLocalRotation;
				
				m_cam.transform.localPosition = m_savedCamLocalPosition;

				m_started = false;
				m_paused = false;
				m_twoTouch = false;

				m_onDrag = false;

				m_controlTrans = null;
				m_target = null;

				m_targetParam = null;
			}
			StopCoroutine ();
		}

		public void Pause (bool paused)
		{
			// Pausing freezes the update loop and makes the drag and double-tap handlers return
			// early; the event subscriptions stay in place.
			m_paused = paused;
			CyvezoDebug.Log ("Paused = " + paused);
		}

		void StartCoroutine (System.Collections.IEnumerator routine)
		{
			StopCoroutine ();
			m_coroutine=MainThread.Instance.StartCoroutine (routine);	
		}
		void StopCoroutine(){
			if (m_coroutine != null) {
				MainThread.Instance.StopCoroutine (m_coroutine);
				m_coroutine = null;
			}
		}


		void SubscribeEvent ()
		{
			// Null entries are skipped; each listener is attached to the collider's own
			// GameObject, the same one UnsubscribeEvent looks up later.
			foreach (var collider in m_target.TouchControlColliders) {
				if(collider == null)
					continue;
				var listener = UIEventListener.Get (collider.gameObject);
				listener.onDrag += onTargetObjDrag;
				listener.onDragStart += onTargetDragStart;
				listener.onDragEnd += onTargetDragEnd;
			}
		}

		void UnsubscribeEvent ()
		{
			if (m_target != null) {
				foreach (var collider in m_target.TouchControlColliders) {
					if(collider == null)
						continue;
					var listener = UIEventListener.Get(collider.gameObject);
					listener.onDrag -= onTargetObjDrag;
					listener.onDragStart -= onTargetDragStart;
					listener.onDragEnd -= onTargetDragEnd;
					
				}
			}
		}

		void ResetToStart ()
		{
			
			// The start pose is a yaw from Start_RotationX, the world origin as the position, the
			// saved scale, and the camera pulled back along local z by Start_Cam_Distance.
			m_targetRotation = GetStartTargetRotation(m_targetParam.Start_RotationX);
			
			m_targetPosition=Vector3.zero;
			m_targetSize=m_savedLocalScale.x;

			
			m_cam.transform.localPosition=new Vector3(0,0,- m_targetParam.Start_Cam_Distance);
			
			// The start pitch comes from Start_RotationY and is then clamped to the configured
			// limits: a start of 80 with an upper limit of 60 gives 60.
			m_targetCamRotation = Quaternion.Euler(new Vector3(m_targetParam.Start_RotationY, 0, 0));
			Vector3 rotationEnu = m_targetCamRotation.eulerAngles;
			// eulerAngles returns 0 to 360; the pitch is wrapped to -180 to 180 so a negative start
			// pitch such as -10 is clamped as -10.
			rotationEnu.x = Mathf.DeltaAngle(0f, rotationEnu.x);
			rotationEnu.x = Mathf.Clamp(rotationEnu.x, m_targetParam.RotationY_Lowerlimit,m_targetParam.RotationY_Upperlimit);
			rotationEnu.y = 0f;
			rotationEnu.z = 0f;
			m_targetCamRotation = Quaternion.Euler(rotationEnu);

			m_screenDoubleClick_Start = false;
		}
//Drag
		void onTargetDragEnd ( GameObject go)
		{
			m_onDrag = false;
		}

		void onTargetDragStart ( GameObject go)
		{
			
			// While a drag is active, DoRotation ignores one-finger movement, so the same touch
			// does not both move and turn the object.
			m_onDrag = true;
		}

		bool CheckIsScreenDoubleClick(){
			// Taps over UI never count as part of a double tap.
			if (UICamera.isOverUI) {
				return false;
			}
			bool touchPressed = false;
			Vector2 touchPos = Vector2.zero;
			
			bool mouseMode=true;
			// A tap is a single touch whose phase is Ended in this frame.
			if(Input.touchCount ==1) {
				var touch =Input.GetTouch (0);
				if(touch.phase == TouchPhase.Ended){
					touchPressed=true;
					touchPos = touch.position;
					mouseMode=false;
				}
			}

			if (m_screenDoubleClick_Start) {
				// An expired first tap resets the detector, and that frame's tap does not start a
				// new sequence.
				if(Time.realtimeSinceStartup > m_screenDoubleClick_PrevClickTime+ DOUBLECLICK_CHECKINTERVAL){
					m_screenDoubleClick_Start=false;
					return false;
				}

				if(touchPressed){ 
					//检测是否点击的位置是否为同一个位置
					float sqrDistance=(m_screenDoubleClick_PrevPos-touchPos).sqrMagnitude;
					// The distance is compared squared: a threshold of 40 becomes 1600, so taps up
					// to 40 pixels apart count.
					float clickThreshold=mouseMode? UICamera.eventHandler.mouseClickThreshold : UICamera.eventHandler.touchClickThreshold;
					clickThreshold*=clickThreshold;
					if(sqrDistance > clickThreshold ){//两个点不在一个范围内
						m_screenDoubleClick_Start=false;
						return false;
					}
					// The start flag stays set here; ResetToStart, reached through
					// OnScreenDoubleClick, clears it.
					return true;
				}
			}else {
				if(touchPressed){
					m_screenDoubleClick_Start=true;
					m_screenDoubleClick_PrevPos= touchPos;
					m_screenDoubleClick_PrevClickTime=Time.realtimeSinceStartup;
				}
			}
			return false;
		}

		void OnScreenDoubleClick(){
			if (m_paused) {
				return;
			}
			CyvezoDebug.Log ("双击归位");
			ResetToStart();
		}

		void onTargetObjDoubleClick( GameObject go)
		{
			if (m_paused) {
				return;
			}
			CyvezoDebug.Log ("双击归位");
			ResetToStart();
		}

//Drag

		void onTargetObjDrag( GameObject go, Vector2 delta)
		{
			if (m_paused) {
				return;
			}
			// Dragging is ignored while two fingers are down, so a pinch only scales the object.
			if (m_twoTouch) {
				return;
			}

			var dragVect = new Vector3(delta.x, delta.y, 0);
			//参数未必是正确的
			var freshSize = new Vector2(10, 20);
			
			// 将物体的世界坐标转换为屏幕坐标，计算偏移量，再将修改过的物体坐标转换为世界坐标 再让物体加上此偏移量
			var sp = m_cam.WorldToScreenPoint(m_controlTrans.position);
			sp += dragVect;
			// The screen point is clamped with margins of 10 pixels horizontally and 20
			// vertically. Its depth is kept, so the object stays at the same distance from the
			// camera.
			sp.x = Mathf.Clamp(sp.x, freshSize.x, Screen.width - freshSize.x);
			sp.y = Mathf.Clamp(sp.y, freshSize.y, Screen.height - freshSize.y);
			{
				m_targetPosition = m_cam.ScreenToWorldPoint(sp);
			}
			
		}
		
		System.Collections.IEnumerator UpdateTargetCoroutine ()
		{
			var camTrans = m_cam.transform;
			var t = m_controlTrans;
			// Runs every frame until StopCoroutine; while paused it only yields.
			while (true) {
				if (!m_paused) {
					float deltaTime = Time.deltaTime;
					
					if(CheckIsScreenDoubleClick()){
						OnScreenDoubleClick();
					}

					
					
					// The lerp factor is speed times deltaTime: a MoveSpeed of 5 at 60 fps closes
					// about 8% of the remaining gap each frame.
					m_rootForCam.position = Vector3.Lerp (m_rootForCam.position, m_targetParam.CameraRootPosition, m_globalParams.MoveSpeed * deltaTime);
					t.position = Vector3.Lerp (t.position, m_targetPosition, m_globalParams.MoveSpeed * deltaTime);
					int touchCount = Input.touchCount;
					if (touchCount >= 2) {
						m_twoTouch=true;
					} else {
						m_twoTouch=false;
					}
					
					DoScale(touchCount);
					var scale= t.localScale;
					var targetSize=new Vector3(m_targetSize, m_targetSize, m_targetSize);
					t.localScale = Vector3.Lerp(scale,targetSize , m_globalParams.ScaleSpeed * deltaTime);
					
					DoRotation(touchCount);
					t.rotation = Quaternion.Lerp (t.rotation, m_targetRotation, m_globalParams.RotationX_Speed * deltaTime);
					// Camera pitch uses RotateTowards, so RotationY_Speed is in degrees per
					// second, unlike the lerp factors above.
					m_rootForCam.rotation = Quaternion.RotateTowards (m_rootForCam.rotation, m_targetCamRotation, m_globalParams.RotationY_Speed * deltaTime);
				}
				
					yield return 1;
			}
		}

		void DoScale(int touchCount){
			
			// Zero means no pinch in this frame, and m_targetSize is left unchanged.
			float ScaleSensitive = 0f;
			if (touchCount >= 2) {
				Touch position0 = Input.GetTouch (0);
				Touch position1 = Input.GetTouch (1);
				if (position0.phase == TouchPhase.Moved || position1.phase ==TouchPhase.Moved) {
					//获得两个触摸点的上一个位置  
					Vector2 deltaPosition0= position0.deltaPosition;
					Vector2 deltaPosition1= position1.deltaPosition;
					// Movement counts as a pinch only when the fingers move in opposite
					// directions, or not at all, on both axes; fingers moving together are
					// ignored.
					if(deltaPosition0.x * deltaPosition1.x <= 0 && deltaPosition0.y * deltaPosition1.y <= 0 ){
						Vector2 prevPosition0 = position0.position - position0.deltaPosition;
						Vector2 prevPosition1 = position1.position - position1.deltaPosition;//计算之前两点之间的距离 
						float prevDistance= Vector2.Distance(prevPosition0, prevPosition1);//计算当前两点之间的距离
						float distance = Vector2.Distance(position0.position, position1.position);//获得前后两个距离的差值
						float offsetDistance = distance - prevDistance;
						ScaleSensitive= offsetDistance;
						// The change in finger spacing is divided by 100 and capped at 1 when
						// growing: spreading by 50 pixels gives 0.5, and pinching in has no lower
						// cap.
						ScaleSensitive /= 100f;
						if (ScaleSensitive > 1f)
							ScaleSensitive = 1f;
					}
				}
			}
			
			if (ScaleSensitive != 0f) {
				
				ScaleSensitive *= m_globalParams.ScaleSensitive;
				// The new size builds on the current, still-easing scale and is clamped between
				// MinScale and MaxScale times the saved scale: a saved scale of 1 with a minimum
				// of 0.5 and a maximum of 3 stays within 0.5 to 3.
				float targetSize=m_controlTrans.localScale.x;
				targetSize += ScaleSensitive;
				float minValue=m_savedLocalScale.x * m_targetParam.MinScale;
				float maxValue=m_savedLocalScale.x * m_targetParam.MaxScale;
				m_targetSize=Mathf.Clamp ( targetSize, minValue,maxValue);
			}
		}
		void DoRotation(int touchCount){
			if (m_onDrag) {
				return;
			}
			
			
			Vector2 delta = Vector2.zero;
			
			// Only a single moving finger rotates; pinches and taps leave the delta at zero.
			if (touchCount == 1){
				Touch touch = Input.GetTouch (0);
				if (touch.phase == TouchPhase.Moved) {
					delta = touch.deltaPosition;
				}
			} 

			
			if (delta.x != 0 || delta.y != 0) {
				var target=m_controlTrans;
				//没有做preState的判断
				if (delta.x != 0f ){
					// A horizontal swipe sets a pure yaw, starting from the object's current world
					// yaw and dropping any pitch or roll.
					var eular = target.rotation.eulerAngles;
					eular.y -= delta.x * m_globalParams.RotationX_Sensitive;//在这里修改左右旋转方向
					eular.x = 0f;
					eular.z = 0f;
					m_targetRotation=Quaternion.Euler(eular);
				}
				
				if (delta.y != 0f ){
					// A vertical swipe tilts the camera root, starting from its current pitch and
					// clamped to the RotationY limits.
					var eular = m_rootForCam.rotation.eulerAngles;
					eular.x -= delta.y * m_globalParams.RotationY_Sensitive;//在这里修改上下转动方向
					// The pitch is wrapped to -180 to 180 before the clamp, so limits below zero
					// match as intended.
					eular.x = Mathf.DeltaAngle (0f, eular.x);
					eular.x = Mathf.Clamp (eular.x, m_targetParam.RotationY_Lowerlimit, m_targetParam.RotationY_Upperlimit);
					
					eular.y = 0f;
					eular.z = 0f;
					
					m_targetCamRotation = Quaternion.Euler(eular);
				}
			}
		}
	}
}
