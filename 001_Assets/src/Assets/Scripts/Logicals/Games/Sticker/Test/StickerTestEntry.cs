/*
 * Sets up a test scene for sticker targets, either with the real device camera or with a camera
 * placed in the scene. onAwake initializes logging and the AssetLoader. In physical mode it also
 * starts the ARCamera with Vuforia settings that allow one tracked image and one tracked object,
 * and then waits for its initialized callback. That callback activates the content, registers
 * every active StickerTEH with a SeperationModeController and loads the sticker dataset. In editor
 * mode, onStart registers a single StickerTEH, and OnGUI buttons fake found and lost events by
 * calling the handler's OnTrackableStateChanged directly.
 */
using UnityEngine;
using Cyvezo.Common;
using Cyvezo.ARFramework;
using Common.Assets;
using Assets.Scripts.Defines;
using Vuforia;

namespace Assets.Scripts.Logicals.Games.Sticker.Test
{
    using Assets.Scripts.Logicals.ARplay;
    using Assets.Scripts.Debugs;
    using Cyvezo.Common.Platform;
    using Cyvezo.ARFramework.Qualcomm;
    using Assets.Scripts.UI;

    /// <summary>
    /// Each SeperationModeController is created with this instance, which supplies the
    /// touch-control values below through ITouchControlGlobalParams.
    /// </summary>
    class StickerTestEntry : MainThread, ITouchControlGlobalParams
    {
        /// <summary>
        /// True runs Vuforia through the device camera; false uses a camera under this object
        /// together with simulated tracking buttons.
        /// </summary>
        public bool m_usePhysicCamera;
        /// <summary>
        /// Kept inactive until the AR camera is ready (physical mode) or onStart runs (editor
        /// mode); it must be active before the Find calls, because Unity's FindObjectOfType skips
        /// inactive objects.
        /// </summary>
        public GameObject m_contentRoot;

        /// <summary>
        /// Sensitivity and speed values for separation-mode touch control; the explicit interface
        /// members below return them unchanged.
        /// </summary>
        [Header("脱离模式的碰触控制")]
        public float m_scaleSensitive;
        public float m_rotationXSensitive;
        public float m_rotationYSensitive;
        public float m_moveSpeed;
        public float m_scaleSpeed;
        public float m_rotationXSpeed;
        public float m_rotationYSpeed;

        /// <summary>
        /// Set only in physical mode; onDestroy uninitializes it only when it is non-null.
        /// </summary>
        ARCamera m_arCam;
        StickerTEH m_teh;
        SeperationModeController m_seperationMode;
        /// <summary>
        /// Created only in editor mode, where the GUI buttons draw with it.
        /// </summary>
        GUIStyle m_style_dontUseCam;

        #region ITouchControlGlobalParams 实现

        float ITouchControlGlobalParams.ScaleSensitive { get { return m_scaleSensitive; } }
        float ITouchControlGlobalParams.RotationX_Sensitive { get { return m_rotationXSensitive; } }
        float ITouchControlGlobalParams.RotationY_Sensitive { get { return m_rotationYSensitive; } }
        float ITouchControlGlobalParams.MoveSpeed { get { return m_moveSpeed; } }
        float ITouchControlGlobalParams.ScaleSpeed { get { return m_scaleSpeed; } }
        float ITouchControlGlobalParams.RotationX_Speed { get { return m_rotationXSpeed; } }
        float ITouchControlGlobalParams.RotationY_Speed { get { return m_rotationYSpeed; } }
        #endregion

        protected override void onAwake()
        {
            base.onAwake();

            // Hiding the content here means no StickerTEH can be found until one of the setup
            // paths turns it back on.
            m_contentRoot.SetActive(false);

            Debugs.Log.Init();

            AssetLoader loader = Singleton<AssetLoader>.Instance;
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);
            Asset.Map = Sys.Assets.AssetPathInfo.FamilyInfo;

            Assets.Scripts.Defines.PlatformSettings platform = new Assets.Scripts.Defines.PlatformSettings();
  
            Camera editorCam = GetComponentInChildren<Camera>();
            if (m_usePhysicCamera)
            {
                if (editorCam != null) editorCam.gameObject.SetActive(false);
                var settings = new ARCameraSettings();
                settings.m_vuforiaSettings = new VuforiaSettings()
                {
                    cameraDeviceMode = Vuforia.CameraDevice.CameraDeviceMode.MODE_DEFAULT,
                    cameraDirection = Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT,
                    delayedLoadingObjectDatasets = false,
                    maxTrackedImages = 1,
                    maxTrackedObjects = 1,
                    mirrorVideoBackground = Vuforia.VuforiaRenderer.VideoBackgroundReflection.DEFAULT,
                    worldCenter = null,
                    worldCenterMode = Vuforia.VuforiaAbstractBehaviour.WorldCenterMode.FIRST_TARGET,
                };
                // The mask includes only the avatar layer and the object layer.
                settings.m_colliderMask = Cyvezo.Common.Utilities.LayerMaskHelper.OnlyIncluding(LayerManager.AvatarLayer, LayerManager.ObjectLayer);

                m_arCam = Singleton<ARCamera>.Instance;
                m_arCam.Init(settings);
                // Content setup continues in VuforiaInitedCallback; onStart does nothing in this
                // mode.
                m_arCam.RegisterInitializedCallback(VuforiaInitedCallback);

                ARUtils.EnableTapToFocus = true;
            }
            else
            {
                // 使用自带编辑器摄像机
                if (editorCam == null)
                {
                    // This only logs; the component keeps running, and onStart still searches for
                    // a StickerTEH.
                    LogError("不使用物理摄像机的情况下，必须在子节点放置摄像机");
                }
                m_style_dontUseCam = new GUIStyle();
                m_style_dontUseCam.fontSize = 24;
                m_style_dontUseCam.fontStyle = FontStyle.Bold;
            }
        }

        protected override void onStart()
        {
            base.onStart();

            if (!m_usePhysicCamera)
            {
                m_contentRoot.SetActive(true);
                // Only one active instance is returned, so in this mode just one StickerTEH is
                // tested, while the physical path registers all of them.
                m_teh = FindObjectOfType<StickerTEH>();
                if (m_teh == null)
                {
                    LogError("未找到激活的StickerTEH，无法测试");
                    // Turning the component off also stops the OnGUI buttons from being drawn.
                    enabled = false;
                    return;
                }

                m_seperationMode = new SeperationModeController(this);
                m_seperationMode.AddHandler(m_teh);

                // Puts the handler into the NOT_FOUND state before any button is pressed.
                InitState();
            }
        }

        protected override void onDestroy()
        {
            if (m_arCam != null)
            {
                m_arCam.UnInit();
                m_arCam = null;
            }
            // These singletons are destroyed in both modes, including those this class never set
            // up in editor mode.
            Singleton<ARCamera>.DestroyInstance();
            Singleton<AssetLoader>.DestroyInstance();
            Singleton<LoadingPicModule>.DestroyInstance();
            Singleton<Cyvezo.Common.Platform.PlatformSettings>.DestroyInstance();

            base.onDestroy();
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            if (m_usePhysicCamera)
            {
                ARUtils.TapFocusCheck();
            }
        }

        /// <summary>
        /// Each helper passes a (previous, new) status pair straight to the handler, bypassing real
        /// tracking.
        /// </summary>
        void InitState()
        {
            ((ITrackableEventHandler)m_teh).OnTrackableStateChanged(TrackableBehaviour.Status.UNKNOWN, TrackableBehaviour.Status.NOT_FOUND);
        }

        void SetFound()
        {
            ((ITrackableEventHandler)m_teh).OnTrackableStateChanged(TrackableBehaviour.Status.NOT_FOUND, TrackableBehaviour.Status.TRACKED);
        }

        void SetLost()
        {
            ((ITrackableEventHandler)m_teh).OnTrackableStateChanged(TrackableBehaviour.Status.TRACKED, TrackableBehaviour.Status.NOT_FOUND);
        }

        void VuforiaInitedCallback()
        {
            m_contentRoot.SetActive(true);
            // Unregistering on the first call makes this setup run once.
            m_arCam.UnregisterInitializedCallback(VuforiaInitedCallback);

            m_seperationMode = new SeperationModeController(this);
            // Every active StickerTEH is registered here, unlike the single one in onStart.
            StickerTEH[] tehs = FindObjectsOfType<StickerTEH>();
            foreach (StickerTEH teh in tehs)
            {
                m_seperationMode.AddHandler(teh);
            }
            LoadARDB();
        }

        void LoadARDB()
        {
            ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            DataSet dataSet = null;

            // The dataset is created, loaded and activated only if the file exists in app
            // resources; otherwise the method logs an error and returns before the focus trigger.
            if (DataSet.Exists("QCAR/Sticker_part1.xml", Vuforia.VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
            {
                dataSet = objectTracker.CreateDataSet();
                dataSet.Load("QCAR/Sticker_part1.xml", Vuforia.VuforiaUnity.StorageType.STORAGE_APPRESOURCE);
                objectTracker.ActivateDataSet(dataSet);
            }
            else
            {
                LogError("不存在Sticker_part1的AR数据库");
                return;
            }

            Log("数据库加载成功");
            ARUtils.EnableTapToFocus = true;
            // Triggers a camera focus once the dataset is active.
            Singleton<ARManager>.Instance.Sdk.TriggerFocus();
        }

        #region Controls
        void OnGUI()
        {
            if (m_usePhysicCamera)
            {
                Draw_UseCamera();
            }
            else
            {
                Draw_DontUseCamera();
            }
        }

        void Draw_UseCamera()
        { }

        void Draw_DontUseCamera()
        {
            // Stays null until onStart finds a handler, so nothing is drawn before that.
            if (m_teh == null) return;

            // The button follows IsTrackingFound, so only one of SetFound and SetLost is offered
            // at a time.
            if (!m_teh.IsTrackingFound)
            {
                if (GUILayout.Button("SetFound", m_style_dontUseCam))
                {
                    SetFound();
                }
            }
            else
            {
                if (GUILayout.Button("SetLost", m_style_dontUseCam))
                {
                    SetLost();
                }
            }
        }
        #endregion
    }
}
