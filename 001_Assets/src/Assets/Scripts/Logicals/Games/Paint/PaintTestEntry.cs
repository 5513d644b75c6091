/*
 * Runs a test scene for the paint AR features in one of two modes, chosen by m_useCamera. In
 * camera mode, onAwake sets up logging, the asset loader, the paint shaders and a Vuforia AR
 * camera. When the camera finishes initializing, VuforiaInitedCallback activates the content,
 * registers every active paint handler with a separation-mode controller and loads the PP_Paint
 * dataset. In the other mode a child Camera renders, onStart registers a single handler, and OnGUI
 * draws buttons that force tracking to found or lost. onDestroy uninitializes the AR camera and
 * destroys the singletons that the scene uses.
 */
using Assets.Scripts.Defines;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.ARFramework.Qualcomm;
using UnityEngine;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Assets;
using Assets.Scripts.UI;
using Cyvezo.Common;
using Common.Assets;
using Cyvezo.Common.Utilities;

namespace Assets.Scripts.Logicals.Games.Paint
{
	/// <summary>
	/// 涂涂乐ARSDK功能整合场景
	/// </summary>
	class PaintTestEntry:MainThread,ITouchControlGlobalParams
	{

        /// <summary>
        /// True drives a real AR camera with Vuforia tracking. False renders through the child
        /// Camera and fakes tracking with GUI buttons.
        /// </summary>
        [Header("涂涂乐")]
        public bool m_useCamera;

        /// <summary>
        /// This stays inactive from onAwake until the handlers are needed. FindObjectOfType only
        /// returns active objects, so handlers under this root can only be found after it is
        /// activated.
        /// </summary>
        public GameObject m_contentRoot;

        ARCamera m_arCam;
		/// <summary>
		/// This is the handler the GUI buttons act on. Both modes take the first active one that
		/// FindObjectOfType returns.
		/// </summary>
		PaintTEHAbstract m_handler;

		SeperationModeController m_seperationMode;
		
		GUIStyle m_style_dontUseCam;

        bool m_flashOn;
        public Color m_tipboxOkColor = Color.green;
        public Color m_tipboxErrorColor = Color.red;

        #region ITouchControlGlobalParams

        /// <summary>
        /// This object is passed to SeperationModeController, so these inspector values are what
        /// the controller can read through ITouchControlGlobalParams.
        /// </summary>
        [Header("脱离模式的碰触控制")]
        public float m_scaleSensitive = 0.2f;
        public float m_rotationXSensitive = 0.8f;
        public float m_rotationYSensitive = 0.5f;
        public float m_moveSpeed = 20f;
        public float m_scaleSpeed = 5f;
        public float m_rotationXSpeed = 20f;
        public float m_rotationYSpeed = 110f;


        /// <summary>
        /// These explicit interface members expose the inspector fields read-only, with one
        /// property per field.
        /// </summary>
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

            m_contentRoot.SetActive(false);

            // Log is initialized before Log.Assets is handed to the loader below.
            Assets.Scripts.Debugs.Log.Init();

            {//初始化资源查询系统
                AssetLoader loader = Singleton<global::Common.Assets.AssetLoader>.Instance;
                loader.SetLogger(Assets.Scripts.Debugs.Log.Assets);   //这一步非常有必要，否则底层无法输出任何log
                loader.Init(null);
                Asset.Map = AssetPathInfo.FamilyInfo;
            }

            //初始化平台配置
            new PlatformSettings();

            //设定指定的shader，表示修正摄像机视角
            PaintUtils.ShaderParam_Brightness = 1.2f;
            PaintUtils.SetEmptyShader("Mobile/Bumped Specular");
            PaintUtils.SetPaintShaderPrefix("Custom/CameraTargetPatch");

            var localCamera = GetComponentInChildren<Camera>();

            // In camera mode the child camera is deactivated, so only the AR camera renders.
            if (m_useCamera)
            {
                if (localCamera != null)
                    localCamera.gameObject.SetActive(false);

                ARCameraSettings camSetting = new ARCameraSettings();
                // These settings limit tracking to one image and one object, and center the world
                // on the first target found.
                camSetting.m_vuforiaSettings = new VuforiaSettings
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
                // Raycast hits from the AR camera are limited to the avatar and object layers.
                camSetting.m_colliderMask = LayerMaskHelper.OnlyIncluding(LayerManager.AvatarLayer, LayerManager.ObjectLayer);

                m_arCam = Singleton<ARCamera>.Instance;
                m_arCam.Init(camSetting);
                // Handler registration and dataset loading wait for this callback. onStart does
                // nothing in camera mode.
                m_arCam.RegisterInitializedCallback(VuforiaInitedCallback);
                ARUtils.EnableTapToFocus = true;
            }
            else
            {
                // Without a physical camera, the scene renders through a child Camera. A missing
                // one is logged, but setup continues.
                if (localCamera == null)
                {
                    LogError("不使用物理摄像机的情况下，必须在子节点放置摄像机");
                }

                // This style is used only by the SetFound and SetLost buttons in
                // Draw_DontUseCamera.
                m_style_dontUseCam = new GUIStyle();
                m_style_dontUseCam.fontSize = 24;
                m_style_dontUseCam.fontStyle = FontStyle.Bold;
            }


        }

	
	    protected override void onStart()
        {
            base.onStart();

            // Only the no-camera mode sets up here. Camera mode does the same work in
            // VuforiaInitedCallback once the AR camera is ready.
            if (!m_useCamera)
            {
                // The root is activated first so that FindObjectOfType can see the handlers under
                // it.
                m_contentRoot.SetActive(true);

                m_handler = FindObjectOfType<PaintTEHAbstract>();
                if (m_handler == null)
                {
					LogError("未找到激活的PaintTEH，无法测试");
                    // Disabling the behaviour stops Unity's OnGUI calls, so no test buttons are
                    // drawn.
                    enabled = false;
                    return;
                }

                // Only the one found handler is registered here. The handler must implement
                // IEditorTEH, or the cast on the following line throws InvalidCastException.
                m_seperationMode = new SeperationModeController(this);
                m_seperationMode.AddHandler(m_handler);

                ((IEditorTEH)m_handler).InitState();
            }
        }

        /// <summary>
        /// The AR camera is uninitialized before its singleton is destroyed, and the base cleanup
        /// runs last. The singletons are destroyed in either mode.
        /// </summary>
        protected override void onDestroy()
        {
            if (m_arCam != null)
            {
                m_arCam.UnInit();
                m_arCam = null;
            }

            Singleton<ARCamera>.DestroyInstance();
            Singleton<global::Common.Assets.AssetLoader>.DestroyInstance();
            Singleton<LoadingPicModule>.DestroyInstance();
            Singleton<Cyvezo.Common.Platform.PlatformSettings>.DestroyInstance();

            base.onDestroy();
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            if (m_useCamera)
            {
                // This checks each frame for the tap-to-focus gesture that onAwake enabled.
                ARUtils.TapFocusCheck();
            }
        }

        /// <summary>
        /// This runs once, because it unregisters itself. It activates the content first so that
        /// FindObjectsOfType can see the handlers. It loads the dataset only when at least one
        /// handler exists.
        /// </summary>
        void VuforiaInitedCallback()
        {
            m_contentRoot.SetActive(true);

            m_arCam.UnregisterInitializedCallback(VuforiaInitedCallback);

            m_seperationMode = new SeperationModeController(this);
			// Every active handler is registered here, unlike the no-camera mode, which registers
			// just one.
			foreach(var tarcker in FindObjectsOfType<PaintTEHAbstract>())
				m_seperationMode.AddHandler(tarcker);

            m_handler = FindObjectOfType<PaintTEHAbstract>();
            if (m_handler == null)
            {
                LogError("未找到激活的PaintTEH，无法测试");
                enabled = false;
                return;
            }

            LoadARDB();
        }

        /// <summary>
        /// Creates a dataset on the Vuforia object tracker, loads PP_Paint.xml from the app
        /// resources into it and activates it. If the file does not exist, it logs an error and
        /// activates nothing.
        /// </summary>
        void LoadARDB()
        {
            Vuforia.ObjectTracker im = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            Vuforia.DataSet dataset = null;
            if (Vuforia.DataSet.Exists("QCAR/PP_Paint.xml", Vuforia.VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
            {
                dataset = im.CreateDataSet();
                dataset.Load("QCAR/PP_Paint.xml", Vuforia.VuforiaUnity.StorageType.STORAGE_APPRESOURCE);
                im.ActivateDataSet(dataset);
            }
            else
            {
                LogError("不存在PP_Paint的AR数据库");
                return;
            }
            Log("数据库加载成功");
        }

        /// <summary>
        /// Unity calls this for GUI drawing. The mode chosen in the inspector picks which drawing
        /// method runs.
        /// </summary>
        void OnGUI()
        {
            if (m_useCamera)
            {
                Draw_UseCamera();
            }
            else
            {
                Draw_DontUseCamera();
            }
        }

        void Draw_UseCamera()
        {

        }

        /// <summary>
        /// The label depends on IsTrackingFound. SetFound is offered only while the target is not
        /// tracked, and SetLost only while it is.
        /// </summary>
        void Draw_DontUseCamera()
        {
            if (m_handler == null) return;

            if (!m_handler.IsTrackingFound)
            {
                if (GUILayout.Button("SetFound", m_style_dontUseCam))
                {
                    ((IEditorTEH)m_handler).SetFound();
                }
            }
            else
            {
                if (GUILayout.Button("SetLost", m_style_dontUseCam))
                    ((IEditorTEH)m_handler).SetLost();
            }
            
        }
	}
}
