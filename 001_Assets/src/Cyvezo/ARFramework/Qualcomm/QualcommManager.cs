/*
 * Adapts the Vuforia SDK to the framework's ARSdk interface as a scene singleton. On awake it
 * looks up a VuforiaBehaviour and a Camera among its children, and registers with ARManager only
 * if both are found. It unregisters from ARManager when destroyed. Camera, focus, flash, mirroring
 * and tracking calls go through Vuforia's CameraDevice, VuforiaRenderer and ObjectTracker
 * singletons. Enabling and disabling work by toggling the VuforiaBehaviour's GameObject, and a
 * custom video background renderer can be swapped in, with the previous one deinitialized first.
 */
using Cyvezo.Common;
using Cyvezo.ARFramework;
using System.Collections;
using System;
using UnityEngine;
using Vuforia;
namespace Cyvezo.ARFramework.Qualcomm
{
    /// <summary>
    /// 高通QCAR SDK 管理器
    /// </summary>
    [AddComponentMenu("Cyvezo/AR/高通")]
    public class QualcommManager : MonoSingleton<QualcommManager>, ARSdk
    {
        /// <summary>
        /// The custom background renderer now in use, or null when Vuforia's default background is
        /// used; only SetCustomVideoBgRenderer and DefaultVideoBackground change it.
        /// </summary>
        private IVideoBgRenderer mVideoBgRenderer;
        private VuforiaBehaviour m_vuforiaBehavior;
        private Camera m_cam;

        public VuforiaBehaviour VuforiaBehavior
        {
            get { return m_vuforiaBehavior; }
        }

        /// <summary>
        /// Each failed lookup logs and returns before ARManager.Init. If either component is
        /// missing, the manager never registers, and the remaining fields stay null for every later
        /// call.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            m_vuforiaBehavior = GetComponentInChildren<VuforiaBehaviour>();
            if (m_vuforiaBehavior == null)
            {
                LogError("未找到VuforiaBehaviour对象，无法继续");
                return;
            }

            m_cam = GetComponentInChildren<Camera>();
            if (m_cam == null)
            {
                LogError("在子集go中未找到Camera组件，初始化失败");
                return;
            }

            ARManager arMgr = ARManager.Instance;
            arMgr.Init(this);
        }

        protected override void onDestroy()
        {
            // Called whether or not onAwake reached ARManager.Init.
            ARManager.Instance.UnInit();
            base.onDestroy();
        }

        #region ARSDK实现

        /// <summary>
        /// 应用设置
        /// </summary>
        /// <param name="settings"></param>
        public void ApplySettings(VuforiaSettings settings)
        {
            // A running Vuforia gets its changes through the live CameraDevice and renderer. A
            // disabled one only has the behaviour's stored settings rewritten.
            if (this.IsEnabled)
            {
                ModifyBehaviorParams(settings);
            }
            else
            {
                ModifyBehaviorParams_DisableState(settings);
            }
        }

        /// <summary>
        /// Used while Vuforia is disabled. Hints and world center are set the same way as on the
        /// enabled path. Camera direction, device mode and mirroring are written into non-public
        /// instance fields of VuforiaAbstractBehaviour, looked up by name.
        /// </summary>
        private void ModifyBehaviorParams_DisableState(VuforiaSettings settings)
        {
            if (m_vuforiaBehavior != null)
            {
                // A null or empty key leaves the key already on the behaviour unchanged.
                if (!string.IsNullOrEmpty(settings.vuforiaLicenseKey))
                {
                    m_vuforiaBehavior.SetAppLicenseKey(settings.vuforiaLicenseKey);
                }

                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, settings.maxTrackedImages);
                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_OBJECT_TARGETS, settings.maxTrackedObjects);
                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_DELAYED_LOADING_OBJECT_DATASETS, settings.delayedLoadingObjectDatasets ? 1 : 0);

                m_vuforiaBehavior.SetWorldCenterMode(settings.worldCenterMode);
                m_vuforiaBehavior.SetWorldCenter(settings.worldCenter);

                System.Reflection.FieldInfo field = null;

                field = typeof(VuforiaAbstractBehaviour).GetField("CameraDirection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // If a field name is not found, that one setting is skipped with no log, and the
                // remaining fields are still tried.
                if (field != null)
                {
                    field.SetValue(m_vuforiaBehavior, settings.cameraDirection);
                }

                field = typeof(VuforiaAbstractBehaviour).GetField("CameraDeviceModeSetting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(m_vuforiaBehavior, settings.cameraDeviceMode);
                }

                field = typeof(VuforiaAbstractBehaviour).GetField("MirrorVideoBackground", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(m_vuforiaBehavior, settings.mirrorVideoBackground);
                }
            }
        }

        private void ModifyBehaviorParams(VuforiaSettings settings)
        {
            if (m_vuforiaBehavior != null)
            {

                // 为AR应用设置AR License key
                if (!string.IsNullOrEmpty(settings.vuforiaLicenseKey))
                {
                    m_vuforiaBehavior.SetAppLicenseKey(settings.vuforiaLicenseKey);
                }

                // The camera is restarted only when the requested video mode or direction differs
                // from the current one. If nothing differs, the running camera is left untouched.
                CameraDevice cameraDevice = CameraDevice.Instance;
                if (cameraDevice != null)
                {
                    bool restart = false;
                    CameraDevice.CameraDeviceMode mode;
                    // When GetSelectedVideoMode returns false, the mode is not compared, so only a
                    // direction mismatch can trigger the restart.
                    if (cameraDevice.GetSelectedVideoMode(out mode) && mode != settings.cameraDeviceMode)
                        restart = true;

                    if (cameraDevice.GetCameraDirection() != settings.cameraDirection)
                        restart = true;

                    if (restart)
                    {
                        // The video mode is selected after Init and before Start. This matches the
                        // order the camera has to be rebuilt in for the new direction to apply.
                        cameraDevice.Stop();
                        cameraDevice.Deinit();
                        cameraDevice.Init(settings.cameraDirection);
                        cameraDevice.SelectVideoMode(settings.cameraDeviceMode);
                        cameraDevice.Start();
                    }
                }

                VuforiaRenderer vuforiaRenderer = VuforiaRenderer.Instance;
                if (vuforiaRenderer != null)
                {
                    VuforiaRenderer.VideoBGCfgData config = vuforiaRenderer.GetVideoBackgroundConfig();

                    // The config is pushed only if reflection actually differs, so an unchanged
                    // setting causes no renderer update.
                    if (config.reflection != settings.mirrorVideoBackground)
                    {
                        config.reflection = settings.mirrorVideoBackground;

                        vuforiaRenderer.SetVideoBackgroundConfig(config);
                    }
                }

                // 最大学习图片数
                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, settings.maxTrackedImages);
                // 最大学习物体数
                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_OBJECT_TARGETS, settings.maxTrackedObjects);
                // 是否延迟读取DataSet
                VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_DELAYED_LOADING_OBJECT_DATASETS, settings.delayedLoadingObjectDatasets ? 1 : 0);

                m_vuforiaBehavior.SetWorldCenterMode(settings.worldCenterMode);
                m_vuforiaBehavior.SetWorldCenter(settings.worldCenter);
            }
        }


        /// <summary>
        /// AR模块是否已初始化完成
        /// </summary>
        public bool IsInitialized
        {
            get { return VuforiaManager.Instance.Initialized; }
        }

        /// <summary>
        /// 启用AR模块，使之工作
        /// </summary>
        public void Enable()
        {
            m_vuforiaBehavior.gameObject.SetActive(true);
        }

        /// <summary>
        /// 禁用AR模块，使之不工作
        /// </summary>
        public void Disable()
        {
            m_vuforiaBehavior.gameObject.SetActive(false);
        }

        /// <summary>
        /// AR模块是否工作中
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Returns false when Vuforia is disabled at runtime or the behaviour is missing.
                // Otherwise it uses activeInHierarchy, so an inactive parent GameObject also
                // counts as disabled.
                if (!VuforiaRuntimeUtilities.IsVuforiaEnabled())
                {
                    return false;
                }

                if (m_vuforiaBehavior == null)
                    return false;

                return m_vuforiaBehavior.gameObject.activeInHierarchy;
            }
        }
		
		public Camera Camera
		{
			get{ return m_cam;}
		}

        /// <summary>
        /// 设置闪光灯状态
        /// </summary>       
        public bool SetFlash(bool on)
        {
            //摄像机闪光灯
            return CameraDevice.Instance.SetFlashTorchMode(on);
        }

        /// <summary>
        /// 手动聚焦模式
        /// </summary>
        /// <param name="mode"></param>
        public bool SetFocusMode(byte mode)
        {
            // The byte is cast to FocusMode by numeric value with no range check, so the caller
            // must pass a value that matches a FocusMode member.
            return CameraDevice.Instance.SetFocusMode((Vuforia.CameraDevice.FocusMode)mode);
        }

        /// <summary>
        /// 开启连续自动聚焦模式
        /// </summary>
        public void EnableContinuousAutoFocus()
        {
            bool ret = CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }

        /// <summary>
        /// 获取摄像机方向
        /// </summary>
        public CameraDirection GetCameraDirection()
        {
            // Both a missing CameraDevice and CAMERA_DEFAULT map to CameraDirection.Unknown.
            if (CameraDevice.Instance == null)
            {
                return CameraDirection.Unknown;
            }

            Vuforia.CameraDevice.CameraDirection dir = CameraDevice.Instance.GetCameraDirection();
            return this.FromVuforiaCamDir(dir);
        }

        /// <summary>
        /// 设置摄像机方向
        /// </summary>
        public bool SetCameraDirection(CameraDirection direction)
        {
            if (CameraDevice.Instance == null)
            {
                return false;
            }

            // The camera is fully rebuilt with Stop, Deinit, Init and Start, and no video mode is
            // selected in between. Unknown becomes CAMERA_DEFAULT. The result is Start's return
            // value, and any exception is logged and reported as false.
            CameraDevice cam = CameraDevice.Instance;
            try
            {
                cam.Stop();
                cam.Deinit();

                Vuforia.CameraDevice.CameraDirection vuforiaDir = this.ToVuforiaCamDir(direction);

                cam.Init(vuforiaDir);
                return cam.Start();
            }
            catch (System.Exception ex)
            {
                base.LogError("SetCameraDirection()错误：ex=" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 切换摄像机方向
        /// </summary>
        public bool ToggleCameraDirection()
        {
            if (CameraDevice.Instance == null)
            {
                base.LogError("CameraDevice.Instance == null");
                return false;
            }

            CameraDevice cam = CameraDevice.Instance;
            // The mapping is Back to Front, Front to Back, and anything else, such as Default, to
            // Front with a warning. The camera is then rebuilt the same way as in
            // SetCameraDirection.
            CameraDevice.CameraDirection dir = cam.GetCameraDirection();
            CameraDevice.CameraDirection nextDir = Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT;

            if (dir == Vuforia.CameraDevice.CameraDirection.CAMERA_BACK)
            {
                nextDir = Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT;
            }
            else if (dir == Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                nextDir = Vuforia.CameraDevice.CameraDirection.CAMERA_BACK;
            }
            else
            {
                base.LogWarning("原来的是Default方向，强行转换成，CAMERA_FRONT方向");
                nextDir = Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT;
            }

            try
            {
                cam.Stop();
                cam.Deinit();
                cam.Init(nextDir);

                return cam.Start();
            }
            catch (System.Exception ex)
            {
                base.LogError("ToggleCameraDirection()错误：ex=" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 停止摄像机使用
        /// </summary>
        public void StopCamera()
        {
            CameraDevice.Instance.Stop();
        }

        /// <summary>
        /// 恢复摄像机使用
        /// </summary>
        public void StartCamera()
        {
            CameraDevice.Instance.Start();
        }

        /// <summary>
        /// Together with ToVuforiaCamDir, a round trip is stable. For example, Unknown becomes
        /// CAMERA_DEFAULT, which maps back to Unknown, while Back and Front map to each other's
        /// Vuforia counterparts one-to-one.
        /// </summary>
        private CameraDirection FromVuforiaCamDir(Vuforia.CameraDevice.CameraDirection vuforiaDir)
        {
            switch (vuforiaDir)
            {
                case Vuforia.CameraDevice.CameraDirection.CAMERA_BACK: return CameraDirection.Back;
                case Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT: return CameraDirection.Front;
                case Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT:
                default:
                    return CameraDirection.Unknown;
            }
        }

        private Vuforia.CameraDevice.CameraDirection ToVuforiaCamDir(CameraDirection dir)
        {
            switch (dir)
            {
                case CameraDirection.Back: return Vuforia.CameraDevice.CameraDirection.CAMERA_BACK;
                case CameraDirection.Front: return Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT;
                case CameraDirection.Unknown:
                default:
                    return Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT;
            }
        }

        /// <summary>
        /// Holds the running focus coroutine. A new trigger stops the previous one first, so an
        /// older coroutine's delayed switch back to continuous focus cannot land during the new
        /// trigger.
        /// </summary>
        private IEnumerator mFocusCoroutine;
        /// <summary>
        /// 手动聚焦
        /// </summary>
        public void TriggerFocus()
        {
            if (mFocusCoroutine != null)
            {
                StopCoroutine(mFocusCoroutine);
            }

            StartCoroutine(mFocusCoroutine = this.triggerFocusCoroutine());
        }

        /// <summary>
        /// Requests one autofocus pass, waits one second for it to complete, then returns the
        /// camera to continuous autofocus. Whether the final switch succeeded is not reported.
        /// </summary>
        private IEnumerator triggerFocusCoroutine()
        {
            CameraDevice camDevice = CameraDevice.Instance;
            if (camDevice.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO))
            {
                base.Log("触发式聚焦成功");
            }

            yield return new WaitForSeconds(1);

            if (camDevice.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
            {
            }
        }

        /// <summary>
        /// 切换视频背景镜像状态
        /// </summary>
        public void ToggleVideoBgReflection()
        {
            VuforiaRenderer vuforiaRenderer = VuforiaRenderer.Instance;
            if (vuforiaRenderer == null)
            {
                return;
            }

            // Cycles DEFAULT to OFF, OFF to ON and ON to OFF, so the first toggle from DEFAULT
            // turns mirroring off rather than on. A reflection value outside these three cases is
            // replaced by DEFAULT.
            VuforiaRenderer.VideoBackgroundReflection ret = VuforiaRenderer.VideoBackgroundReflection.DEFAULT;
            VuforiaRenderer.VideoBGCfgData config = vuforiaRenderer.GetVideoBackgroundConfig();
            switch (config.reflection)
            {
                case VuforiaRenderer.VideoBackgroundReflection.DEFAULT:
                    ret = VuforiaRenderer.VideoBackgroundReflection.OFF;
                    break;
                case VuforiaRenderer.VideoBackgroundReflection.OFF:
                    ret = VuforiaRenderer.VideoBackgroundReflection.ON;
                    break;
                case VuforiaRenderer.VideoBackgroundReflection.ON:
                    ret = VuforiaRenderer.VideoBackgroundReflection.OFF;
                    break;
            }
            config.reflection = ret;
            vuforiaRenderer.SetVideoBackgroundConfig(config);
        }

        /// <summary>
        /// 设定视频背景镜像状态
        /// </summary>
        /// <param name="on"></param>
        public void VideoBackgroundReflection(bool on)
        {
            VuforiaRenderer vuforiaRenderer = VuforiaRenderer.Instance;
            if (vuforiaRenderer == null)
            {
                return;
            }
            VuforiaRenderer.VideoBGCfgData config = vuforiaRenderer.GetVideoBackgroundConfig();

            VuforiaRenderer.VideoBackgroundReflection ret = VuforiaRenderer.VideoBackgroundReflection.DEFAULT;

            // Sets only ON or OFF, never DEFAULT.
            ret = !on ? VuforiaRenderer.VideoBackgroundReflection.OFF : VuforiaRenderer.VideoBackgroundReflection.ON;
            config.reflection = ret;
            vuforiaRenderer.SetVideoBackgroundConfig(config);
        }

        /// <summary>
        /// 使用默认的视频背景渲染器
        /// </summary>
        public void DefaultVideoBackground()
        {
            // A null texture with id -1 detaches any custom texture from Vuforia's background. The
            // custom renderer is then deinitialized and forgotten.
            VuforiaRenderer.Instance.SetVideoBackgroundTexture(null, -1);

            if (mVideoBgRenderer != null)
            {
                mVideoBgRenderer.Deinit();
                mVideoBgRenderer = null;
            }
        }

        /// <summary>
        /// 使用自定义的视频背景渲染器
        /// </summary>
        /// <param name="renderer"></param>
        public bool SetCustomVideoBgRenderer(IVideoBgRenderer renderer)
        {
            // A null renderer returns false and leaves the current renderer in place.
            if (renderer == null) return false;

            // The previous renderer is deinitialized before the new one is initialized. This way
            // at most one renderer is registered for video background events at a time.
            if (mVideoBgRenderer != null)
            {
                mVideoBgRenderer.Deinit();
                mVideoBgRenderer = null;
            }

            mVideoBgRenderer = renderer;
            mVideoBgRenderer.Init();

            return true;
        }

        /// <summary>
        /// 直接停止跟踪
        /// </summary>
        public void StopTrack()
        {
            // The tracker is fetched from TrackerManager on each call. If it does not exist, the
            // call is logged and ignored.
            ObjectTracker imgTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (imgTracker == null)
            {
                LogError("StopTrack()错误，imageTracker对象==null");
                return;
            }

            imgTracker.Stop();
        }

        /// <summary>
        /// 直接开始跟踪
        /// </summary>
        public void StartTrack()
        {
            ObjectTracker imgTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (imgTracker == null)
            {
                LogError("StopTrack()错误，imageTracker对象==null");
                return;
            }

            imgTracker.Start();
        }

        /// <summary>
        /// AR模块是否正在跟踪
        /// </summary>
        public bool IsTrackActive()
        {
            // Returns false, after logging, when no ObjectTracker exists.
            ObjectTracker imgTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (imgTracker == null)
            {
                LogError("IsTracking()错误，imageTracker对象==null");
                return false;
            }

            return imgTracker.IsActive;
        }

        #endregion
    }
}
