/*
 * Runs an AR photo mode: a card result object is taken out of tracking and placed at the world
 * origin, with the main camera hung under a pivot so touches can move, pinch-scale and spin the
 * model and tilt the camera. PhotoTarget saves every transform it changes and restores them in
 * Stop, while one coroutine eases the model and pivot toward targets the input handlers set. A
 * capture pauses that coroutine, blanks the UI camera, takes a screenshot and hands it to
 * ConfirmPhotoView with the AR camera stopped; that view's OnFinish restarts the camera and
 * resumes. SetTarget starts a session and BackBtnClick ends it.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Cyvezo.Common;
using Cyvezo.Common.Utilities;
using Cyvezo.ARFramework;
using Assets.Scripts.Logicals.Games.Game_Card;
using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Sys.Tutorial;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.ARplay.UI
{
    /// <summary>
    /// 拍照控制模块
    /// 目前对应的UI为;
    /// UITreasurePanel
    /// panel_takePhoto_UI
    /// </summary>
    public class PhotographUIView : UIPanelMonoAbstract
    {
        //加载人物完成播放音效消息
        public const string PMEVENT_ENTER_PHOTO = "ENTER PHOTO";

        public const float NICE_DISTANCE = 50f;

        /// <summary>
        /// Pitch limits in degrees for the camera pivot when a vertical drag tilts it in
        /// DoRotation.
        /// </summary>
        const float rotate_x_upperLimit = 60f;
        const float rotate_x_lowerLimit = 10f;

        /// <summary>
        /// Bounds for pinch scaling, as multiples of the model's saved local scale: with a saved
        /// scale of 1, the size stays within 0.5 to 2.
        /// </summary>
        const float min_scaleLimit = 0.5f;
        const float max_scaleLimit = 2f;

        [SerializeField, Header("操作")]
        GameObject m_takeBtn;
        [SerializeField]
        GameObject m_backBtn;

        /***摄像头切换操作***/
        public GameObject m_camDirBtn;
        public Transform m_camDirNotImplAlertRef;

        /***操作说明***/
        public GameObject m_helpBtnGo;
        public GameObject m_helpPanel_ClickReceiver;
        public GameObject m_helpPanelGo;

        [Header("拖拽控制")]
        public float m_moveSpeed = 2f;
        //缩放灵敏度
        public float m_scaleSensitive = 3f;
        //缩放匀速,在(1)情况下使用了Lerp不走到那么远。没问题
        public float m_scaleSpeed = 1f;

        //左右灵敏度
        public float m_rotationX_Sensitive = 1f;
        //左右旋转匀速
        public float m_rotationX_Speed = 1f;

        //上下灵敏度
        public float m_rotationY_Sensitive = 1f;
        //上下旋转匀速
        public float m_rotationY_Speed = 1f;

        //左右旋转角度
        public float m_maxRotationY = 50f;
        //上下旋转角度(越小越往下看，类似灰姑娘打扫房间)
        public float m_minRotationY;     //设置50就半个球都看得到了
        //旋转时往正视看的速度
        public float m_rootToZeroSpeed = 1f;

        /// <summary>
        /// Filled by HideUILayer just before the screenshot and written back by ShowUILayer once
        /// the capture callback arrives.
        /// </summary>
        int m_savedUICamCullingMask;//保存一下UI层，隐藏一下，拍照时候不需要
        Camera m_uiCam;

        /// <summary>
        /// Raised by BackBtnClick after the session has been stopped and the panel hidden; cleared
        /// in onDestroy.
        /// </summary>
        public event Action OnClose;

        /// <summary>
        /// Created in onAwake and disposed in onDestroy, which also destroys its camera pivot
        /// object.
        /// </summary>
        PhotoTarget m_target;

        protected override void onAwake()
        {
            base.onAwake();
            m_target = new PhotoTarget(this);

            AddClickHandler(m_takeBtn, TakeBtnClick);
            AddClickHandler(m_backBtn, BackBtnClick);

            AddClickHandler(m_camDirBtn, onCamDirChangeClick);

            AddClickHandler(m_helpBtnGo, onHelpBtnClick);
            AddClickHandler(m_helpPanel_ClickReceiver, onHelpPanel_ClickReceiver_Click);

            ResetUI();

            // Doubles the inspector pinch sensitivity, so the default 3 becomes 6; the two
            // multiplications by 1 leave the rotation sensitivities as set.
            m_scaleSensitive *= 2f;
            m_rotationX_Sensitive *= 1f;
            m_rotationY_Sensitive *= 1f;
        }

        protected override void onDestroy()
        {
            m_target.Dispose();
            m_target = null;
            OnClose = null;
            base.onDestroy();
        }

        protected override void OnShow(bool show)
        {
            base.OnShow(show);
            // The help panel opens by itself the first time the view is shown while the photo
            // tutorial step is unfinished, and that step is marked finished at once, so later
            // shows skip it.
            if (show && Singleton<TutorialModule>.Instance.IsNotFinish(TutorialProgress.ARView_Photo))
            {
                m_helpPanelGo.SetActive(true);
                Singleton<TutorialModule>.Instance.Finish(TutorialProgress.ARView_Photo);
            }
        }

        void ResetUI()
        {
            m_helpPanelGo.SetActive(false);
        }

        /// <summary>
        /// 设置要拍照的对象
        /// </summary>
        /// <param name="target"></param>
        public void SetTarget(CardResultObject target)
        {
            // Ignored with a warning if a session is already running, so BackBtnClick's Stop has
            // to come first.
            m_target.Start(target);
        }

        void GoToConfirmPanel()
        {
            // Only sets a flag: the update coroutine keeps running but skips all easing, and
            // double taps and drag moves are ignored.
            m_target.Pause(true);
        }

        void Active()
        {
            m_target.Pause(false);
        }

        //摄像头方向切换
        private void onCamDirChangeClick(GameObject go)
        {
            ARUtils.ToggleCameraDirection();
        }

        //操作说明
        private void onHelpBtnClick(GameObject go)
        {
            m_helpPanelGo.SetActive(true);
        }

        //操作说明点击外部关闭
        private void onHelpPanel_ClickReceiver_Click(GameObject go)
        {
            m_helpPanelGo.SetActive(false);
        }

        /// <summary>
        /// 后退按钮，关闭模块
        /// </summary>
        /// <param name="go"></param>
        public void BackBtnClick(GameObject go)
        {
            // Stop runs before hiding and before OnClose, so the model and camera are back in
            // their tracked places by the time listeners react.
            m_target.Stop();
            Show(false);
            OnClose?.Invoke();
        }

        /// <summary>
        /// 拍摄按钮
        /// </summary>
        /// <param name="go"></param>
        void TakeBtnClick(GameObject go)
        {
            Log("点击拍照");
            // Order matters: pausing freezes the model, and clearing the UI camera's mask keeps
            // buttons out of the screenshot.
            GoToConfirmPanel();
            HideUILayer();
            Utility.CreateScreenshot(WaitPhotoCreateCallback);
        }

        void HideUILayer()
        {
            // The camera is remembered so ShowUILayer restores the same one; if none is found,
            // m_uiCam stays null, nothing is hidden and the restore is skipped.
            m_uiCam = UICamera.mainCamera;
            if (m_uiCam == null)
            {
                LogError("拍照模块：隐藏UI时，没找到HUD摄像机");
                return;
            }
            m_savedUICamCullingMask = m_uiCam.cullingMask;
            // A mask of 0 renders no layers, so the UI disappears without deactivating any
            // objects.
            m_uiCam.cullingMask = 0;
        }

        void ShowUILayer()
        {
            if (m_uiCam != null)
            {
                m_uiCam.cullingMask = m_savedUICamCullingMask;
            }
        }

        void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
        {
            // Restore the UI whether or not capture worked; on failure the target is resumed.
            ShowUILayer();
            if (!result.Success)
            {
                LogError($"拍照失败:{result.Error}");
                Active();
                return;
            }
            OnPhotoCreated(result.Data);
        }

        void OnPhotoCreated(Texture2D photo)
        {
            Log("拍照成功");
            ConfirmPhotoView waitConfirmView = GameUtils.GetCurrentGame<CardGame>().GetConfirmView();
            // The handler removes itself in OnConfirmPanelFinish, so once the confirm view
            // finishes no subscription from this capture remains.
            waitConfirmView.OnFinish += OnConfirmPanelFinish;

            waitConfirmView.Show(true);
            waitConfirmView.Init(photo);
            // The AR camera stays stopped while the confirm view is up and is started again in
            // OnConfirmPanelFinish.
            Singleton<ARManager>.Instance.Sdk.StopCamera();
        }

        void OnConfirmPanelFinish()
        {
            ConfirmPhotoView waitConfirmView = GameUtils.GetCurrentGame<CardGame>().GetConfirmView();
            waitConfirmView.OnFinish -= OnConfirmPanelFinish;

            Singleton<ARManager>.Instance.Sdk.StartCamera();
            Active();
        }

        /// <summary>
        /// 拍照控制部分
        /// </summary>
        class PhotoTarget
        {
            /// <summary>
            /// Set by Start and cleared by Stop; Stop only restores transforms while it is
            /// non-null.
            /// </summary>
            CardResultObject m_resultObject;

            //保存的原始目标父节点
            Transform m_savedParent;
            /// <summary>
            /// Local pose of the model saved by Start and written back by Stop after the model is
            /// reparented to m_savedParent.
            /// </summary>
            Vector3 m_savedLocalPos;
            Quaternion m_savedLocalRotation;
            Vector3 m_savedLocalScale;
            Vector3 m_savedResRootLocalScale;
            /// <summary>
            /// World x scale of the model's resource root, used in DoScale to turn a pinch into a
            /// local-scale change: at 0.01, each unit of pinch adds 100 times as much local scale,
            /// so the on-screen growth matches a root with world scale 1.
            /// </summary>
            float m_savedResRootWorldScale; //对于目景2而言，TargetRoot上有个缩放是0.01，否则模型很大

            /// <summary>
            /// Main camera as found in Start; its parent and local pose are saved beside it and
            /// restored by Stop.
            /// </summary>
            Camera m_cam;
            Transform m_savedCamParent;
            Vector3 m_savedCamLocalPos;
            Quaternion m_savedCamLocalRotation;
            Vector3 m_savedCamLocalScale;

            /// <summary>
            /// Recomputed on every unpaused frame from the touch count; while true, single-finger
            /// drags do not move the model.
            /// </summary>
            bool m_twoTouch;
            /// <summary>
            /// True between drag start and drag end on the avatar collider; while true DoRotation
            /// does nothing, so one finger either moves or rotates, never both.
            /// </summary>
            bool m_onDrag;
            PhotographUIView m_mono;
            bool m_started;
            bool m_paused;
            /// <summary>
            /// Handle of the single update coroutine, which runs on the owning view.
            /// </summary>
            Coroutine m_coroutine;
            /// <summary>
            /// Pivot object created in the constructor: Start hangs the main camera under it, and
            /// the coroutine eases it to the world origin and tilts it.
            /// </summary>
            Transform m_rootForCam;

            //目标值
            float m_targetSize;
            /// <summary>
            /// Targets for the easing in UpdateTargetCoroutine; input handlers only change these
            /// values, never the transforms directly.
            /// </summary>
            Quaternion m_targetCamRotation;
            Quaternion m_targetRotation;
            Vector3 m_targetPosition;

            //模拟的双touch代码
            Vector2 m_lastMousePosition;

            public PhotoTarget(PhotographUIView mono)
            {
                m_mono = mono;

                // Created at scene root, so its local pose equals its world pose; Dispose destroys
                // it.
                var rootGo = new GameObject("_PhotoControllerRoot_");
                m_rootForCam = rootGo.transform;

                // Reset runs only here; Start sets the pivot's pose from the camera anew each
                // session.
                Reset();
            }

            public void Dispose()
            {
                if (m_rootForCam != null)
                {
                    GameObject.Destroy(m_rootForCam.gameObject);
                    m_rootForCam = null;
                }
            }

            void Reset()
            {
                m_rootForCam.localPosition = Vector3.zero;
                m_rootForCam.localRotation = Quaternion.identity;
                m_rootForCam.localScale = Vector3.one;
                m_started = false;
                m_paused = false;

                m_twoTouch = false;
                m_onDrag = false;
                m_lastMousePosition = Vector2.zero;
            }

            void StartCoroutine(IEnumerator routine)
            {
                // Stopping first keeps at most one update coroutine running.
                StopCoroutine();
                m_coroutine = m_mono.StartCoroutine(routine);
            }

            void StopCoroutine()
            {
                if (m_coroutine != null)
                {
                    m_mono.StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }
            }

            /// <summary>
            /// 为目标对象设置拍照模式
            /// </summary>
            /// <param name="target"></param>
            public void Start(CardResultObject target)
            {
                if (m_started)
                {
                    m_mono.LogWarning("PhotoTarget：已经开始，请先调用Stop()");
                    return;
                }

                m_paused = false;
                m_started = true;

                m_resultObject = target;
                
                m_resultObject.Event(PMEVENT_ENTER_PHOTO);

                //保存信息并设置目标
                Transform trans = target.Trans;
                m_savedParent = trans.parent;
                m_savedLocalPos = trans.localPosition;
                m_savedLocalRotation = trans.localRotation;
                m_savedLocalScale = trans.localScale;
                m_savedResRootLocalScale = target.ResGo.transform.localScale;
                m_savedResRootWorldScale = target.ResGo.transform.lossyScale.x;

                //设置检测变量默认值
                m_onDrag = false;
                m_twoTouch = false;

                //保存摄像机相关信息并设置
                m_cam = Camera.main;
                if (m_cam == null)
                {
                    m_mono.LogError("UpdateTargetCoroutine错误：mainCamera=null");
                    return;
                }

                Transform camTrans = m_cam.transform;
                m_savedCamParent = camTrans.parent;
                m_savedCamLocalPos = camTrans.localPosition;
                m_savedCamLocalRotation = camTrans.localRotation;
                m_savedCamLocalScale = camTrans.localScale;

                //旋转控制
                float distance = Vector3.Distance(trans.position, camTrans.position);
                // Pivot setup: the camera is detached, the pivot takes the camera's world pose,
                // and the camera is reattached so its local pose has zero offset and no rotation.
                // The pivot is then pushed forward by the camera-to-model distance, and the camera
                // is set 50 units behind it on local z. With a distance of 3, the pivot sits 3
                // units ahead of where the camera was, and the camera looks at it from 50 units
                // back.
                camTrans.parent = null;
                //调整控制方向
                m_rootForCam.position = camTrans.position;
                m_rootForCam.rotation = camTrans.rotation;
                camTrans.parent = m_rootForCam;
                m_rootForCam.position += m_rootForCam.forward * distance;
                camTrans.SetLocalPosZ(-50);   //强制远点，也方便后面恢复

                // Starting the target size at the saved local scale keeps the model's size steady
                // until a pinch.
                m_targetSize = m_savedResRootLocalScale.x;

                // Only the pitch of the camera's current rotation is kept, clamped to
                // m_minRotationY..m_maxRotationY; yaw and roll are zeroed, so the pivot levels out
                // gradually. eulerAngles.x lies in 0 to 360 here, so a camera tilted 5 degrees
                // upward reads 355 and clamps to the maximum, 50 by default.
                Vector3 camRotate = m_rootForCam.rotation.eulerAngles;
                camRotate.x = Mathf.Clamp(camRotate.x, m_mono.m_minRotationY, m_mono.m_maxRotationY);
                camRotate.y = 0;
                camRotate.z = 0;
                m_targetCamRotation = Quaternion.Euler(camRotate);

                // The model leaves its tracked parent and sits at the world origin with no
                // rotation; since the pivot is eased toward the origin too, the camera ends up
                // looking at the model.
                trans.parent = null;
                trans.localRotation = Quaternion.identity;
                trans.localPosition = Vector3.zero;

                m_targetPosition = Vector3.zero;
                // The model then eases toward a half turn about world up, the same pose a double
                // tap restores.
                m_targetRotation = Quaternion.AngleAxis(180, Vector3.up);

                // Stop removes these same four handlers, so a Start/Stop pair leaves the listener
                // as it was.
                UIEventListener listener = UIEventListener.Get(m_resultObject.AvatarCollider);
                listener.onDoubleClick += onTargetObjDoubleClick;
                listener.onDrag += onTargetObjDrag;
                listener.onDragStart += onTargetDragStart;
                listener.onDragEnd += onTargetDragEnd;

                StartCoroutine(UpdateTargetCoroutine());
            }

            public void Stop()
            {
                m_mono.Log("停止拍照模式");
                // Calling Stop twice, or without Start, does nothing beyond the log line.
                if (!m_started) { return; }
                m_started = false;

                if (m_resultObject != null)
                {
                    UIEventListener listener = UIEventListener.Get(m_resultObject.AvatarCollider);
                    listener.onDoubleClick -= onTargetObjDoubleClick;
                    listener.onDrag -= onTargetObjDrag;
                    listener.onDragStart -= onTargetDragStart;
                    listener.onDragEnd -= onTargetDragEnd;

                    Transform trans = m_resultObject.Trans; //目前对人物是ARTrackingObjectResultObject4CardGame
                    trans.parent = m_savedParent;
                    trans.localPosition = m_savedLocalPos;
                    trans.localRotation = m_savedLocalRotation;
                    trans.localScale = m_savedLocalScale;
                    m_resultObject.ResGo.transform.localScale = m_savedResRootLocalScale;
                    ((ITrackableResultObject)m_resultObject).OnTrackingLost(); //自身主动恢复丢失状态

                    // The camera goes back to the parent and local pose saved in Start, after the
                    // model has been restored.
                    Transform camTrans = m_cam.transform;
                    camTrans.parent = m_savedCamParent;
                    camTrans.localPosition = m_savedCamLocalPos;
                    camTrans.localRotation = m_savedCamLocalRotation;
                    camTrans.localScale = m_savedCamLocalScale;

                    m_resultObject = null;
                }
                // The coroutine is stopped last, even when no result object was set.
                StopCoroutine();
            }

            public void Pause(bool paused)
            {
                // Only the flag changes; the coroutine keeps yielding each frame and resumes
                // easing from the current poses.
                m_paused = paused;
                m_mono.Log("Paused = " + paused);
            }

            IEnumerator UpdateTargetCoroutine()
            {
                // Transforms are cached once; the loop never ends by itself and runs until
                // StopCoroutine, or a new Start, replaces it.
                Transform targetTrans = m_resultObject.Trans;
                Transform camTrans = m_cam.transform;

                while (true)
                {
                    if (!m_paused)
                    {
                        float dt = Time.deltaTime;
                        // Lerp with t = speed × dt moves a fixed share of the remaining gap each
                        // frame: at 60 fps and the default speed 1 that is about 1.7 percent, so
                        // movement slows as the pivot nears the origin.
                        m_rootForCam.position = Vector3.Lerp(m_rootForCam.position, Vector3.zero, m_mono.m_rootToZeroSpeed * dt);

                        //Pos
                        targetTrans.position = Vector3.Lerp(targetTrans.position, m_targetPosition, m_mono.m_moveSpeed * dt);

                        /***双指检测（横屏平放手指和摄像头方向变化时界面也会旋转！***/
                        switch (Input.touchCount)   //按下的触摸数
                        {
                            // Two or more touches count as a pinch; falling back to false on zero
                            // or one touch lets dragging resume as soon as a finger lifts.
                            case 0:
                            case 1:
                                m_twoTouch = false;
                                break;

                            default:
                                //超过2个保持双指状态
                                m_twoTouch = true;
                                break;
                        }

                        DoScale(Input.touchCount);
                        Vector3 scale = m_resultObject.ResGo.transform.localScale;
                        Vector3 targetSize = new Vector3(m_targetSize, m_targetSize, m_targetSize);
                        // The actual scale eases toward m_targetSize the same way, so a pinch sets
                        // a goal rather than resizing at once.
                        m_resultObject.ResGo.transform.localScale = Vector3.Lerp(scale, targetSize, m_mono.m_scaleSpeed * dt);

                        // The model's yaw is eased with Lerp, while the pivot's tilt uses
                        // RotateTowards, which caps the turn at speed × dt degrees. At the default
                        // speed of 1 the pivot turns one degree per second, so tilting from 40 to
                        // 10 degrees takes about 30 seconds.
                        DoRotation(Input.touchCount);
                        //Rot X
                        targetTrans.rotation = Quaternion.Lerp(targetTrans.rotation, m_targetRotation, m_mono.m_rotationX_Speed * dt);

                        //Rot Y
                        m_rootForCam.rotation = Quaternion.RotateTowards(m_rootForCam.rotation, m_targetCamRotation, m_mono.m_rotationY_Speed * dt);

                    }
                    // Yielding any value that is not a yield instruction waits one frame.
                    yield return 1;
                }
            }

            void onTargetObjDoubleClick(GameObject go)
            {
                // A double tap sets all three targets back to the values Start chose, and the
                // coroutine eases the model there.
                if (m_paused) { return; }
                m_mono.Log("双击归位");
                m_targetRotation = Quaternion.AngleAxis(180, Vector3.up);
                m_targetPosition = Vector3.zero;
                m_targetSize = m_savedResRootLocalScale.x;
            }

            void onTargetDragEnd(GameObject go)
            {
                m_onDrag = false;
            }

            void onTargetDragStart(GameObject go)
            {
                m_onDrag = true;
            }

            void onTargetObjDrag(GameObject go, Vector2 delta)
            {
                // Moves are ignored while paused or during a pinch.
                if (m_paused || m_twoTouch) { return; }

                Transform trans = m_resultObject.Trans;

                Vector3 dragLength = delta;
                Vector2 padding = new Vector2(10, 20);
                // The model's screen point is shifted by the drag delta and clamped 10 pixels
                // inside the left and right edges and 20 inside the top and bottom. Its z keeps
                // the model's depth, so ScreenToWorldPoint returns a point at the same distance.
                // On a 1080-pixel-wide screen, x stays within 10 to 1070.
                Vector3 screenPos = m_cam.WorldToScreenPoint(trans.position);
                screenPos += dragLength;
                screenPos.x = Mathf.Clamp(screenPos.x, padding.x, Screen.width - padding.x);
                screenPos.y = Mathf.Clamp(screenPos.y, padding.y, Screen.height - padding.y);
                m_targetPosition = m_cam.ScreenToWorldPoint(screenPos);
            }

            void DoScale(int touchCount)                       //缩放物体
            {
                float scaleValue = 0f;

                if (touchCount >= 2)
                {
                    Touch finger1 = Input.GetTouch(0);
                    Touch finger2 = Input.GetTouch(1);

                    if (finger1.phase == TouchPhase.Moved || finger2.phase == TouchPhase.Moved)
                    {
                        Vector2 deltaPos1 = finger1.deltaPosition; //记录手机屏幕上的坐标
                        Vector2 deltaPos2 = finger2.deltaPosition;
                        
                        // A pinch is read only when each product is zero or negative, meaning that
                        // on each axis the fingers move in opposite directions or one finger is
                        // still.
                        if (deltaPos1.x * deltaPos2.x <= 0 && deltaPos1.y * deltaPos2.y <= 0) 
                        {
                            //前一帧的位置
                            Vector2 lastFingerPosition1 = finger1.position - finger1.deltaPosition;
                            Vector2 lastFingerPosition2 = finger2.position - finger2.deltaPosition;

                            //上一帧两指间的距离
                            float lastFingerDistance = Vector2.Distance(lastFingerPosition1, lastFingerPosition2);
                            //这一帧两指间的距离
                            float currentFingerDistance = Vector2.Distance(finger1.position, finger2.position);

                            //距离差值
                            float deltaDistance = currentFingerDistance - lastFingerDistance;
                            scaleValue = deltaDistance; //放大差值

                            // The change in finger spacing is in pixels and divided by 100; growth
                            // is capped at 1 per frame but shrinking is not. Fingers spreading 60
                            // pixels give 0.6, spreading 250 give 1, and closing 250 give -2.5.
                            scaleValue /= 100f;
                            //不让上一帧到这一帧的放大量太大
                            if (scaleValue > 1)
                            {
                                scaleValue = 1;
                            }
                        }
                    }
                }

                // The step is scaled by sensitivity over the saved world scale and added to the
                // current local scale, not to m_targetSize. With sensitivity 6, world scale 1 and
                // local scale 1, a 0.1 step gives 1.6; the clamp then keeps the result between
                // half and double the saved local scale.
                if (scaleValue != 0)
                {
                    //这一帧对物体的放大量 = 差值放大量 * 灵敏度
                    scaleValue *= (m_mono.m_scaleSensitive / m_savedResRootWorldScale);
                    float newSize = m_resultObject.ResGo.transform.localScale.x;
                    newSize += scaleValue;
                    //通过检测保证不会过大或者过小
                    float min = m_savedResRootLocalScale.x * min_scaleLimit;
                    float max = m_savedResRootLocalScale.x * max_scaleLimit;
                    m_targetSize = Mathf.Clamp(newSize, min, max);
                }
            }

            void DoRotation(int touchCount)                    //旋转相机
            {
                // No rotation while the model is being dragged.
                if (m_onDrag) { return; }
                Vector2 rotation = Vector2.zero;

                switch (touchCount)   //按下的触摸数
                {
                    // Only one finger rotates; every other touch count leaves rotation at zero, so
                    // a pinch never turns the model or the camera.
                    case 1:
                        Touch finger = Input.GetTouch(0);
                        if (finger.phase == TouchPhase.Moved)
                        {
                            rotation = finger.deltaPosition;
                        }
                        break;

                    default:
                        break;
                }

                if (rotation.x != 0f || rotation.y != 0f)
                {
                    Transform trans = m_resultObject.Trans;

                    if (rotation.x != 0)
                    {
                        // Horizontal motion changes the model's yaw from its current rotation:
                        // moving a finger 20 pixels right with sensitivity 1 sets the target yaw
                        // 20 degrees lower, with pitch and roll zeroed.
                        Vector3 rotate = trans.rotation.eulerAngles;
                        rotate.y -= rotation.x * m_mono.m_rotationX_Sensitive;
                        rotate.x = 0;
                        rotate.z = 0;
                        m_targetRotation = Quaternion.Euler(rotate);
                    }
                    if (rotation.y != 0)
                    {
                        // Vertical motion tilts the pivot: at a pitch of 30, moving up 25 pixels
                        // gives 5, which the clamp below raises to 10.
                        Vector3 rotate = m_rootForCam.rotation.eulerAngles;
                        rotate.x -= rotation.y * m_mono.m_rotationY_Sensitive;
                        // Vertical movement tilts the camera pivot, clamped to 10 to 60 degrees;
                        // eulerAngles gives 0 to 360, so the pitch is wrapped to -180 to 180 first
                        // and a small negative tilt clamps to 10.
                        rotate.x = Mathf.DeltaAngle(0f, rotate.x);
                        rotate.x = Mathf.Clamp(rotate.x, rotate_x_lowerLimit, rotate_x_upperLimit);
                        rotate.y = 0;
                        rotate.z = 0;
                        m_targetCamRotation = Quaternion.Euler(rotate);
                    }
                }
            }
        }
    }
}
