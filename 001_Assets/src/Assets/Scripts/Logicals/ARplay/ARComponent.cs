/*
 * Base class for an AR scanning session: it starts the shared ARCamera, waits for Vuforia to
 * initialise, loads the recognition database that the subclass supplies and reports the outcome
 * through OnARInitCallback. Start builds back-camera settings with one tracked target, lets
 * subclasses adjust them and registers the init callbacks. When Vuforia is ready,
 * VuforiaInitedCallback creates the separation controller and starts a coroutine. That coroutine
 * drives the loading screen from 10% to 100% and wires up each loaded trackable handler. Stop
 * undoes each of these steps, and Current reports the handler whose resources are ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolroRel.Core;
using SolroRel.ABSystem;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Model;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    public abstract class ARComponent : IARComponent, IARGoLoader, ITouchControlGlobalParams
    {
        /// <summary>
        /// This is the share of the loading bar given to database loading, which runs from 0.1 to
        /// 0.9; a task progress of 0.5 shows 0.1 + 0.8 × 0.5 = 0.5.
        /// </summary>
        private const float ARDB_LOAD_TOTALPROGRESS = 0.8f;

        /// <summary>
        /// Must be set before Vuforia finishes initialising, because the separation controller is
        /// created only then. Current, ResetSeperationMode and PauseSeperationControl rely on that
        /// controller whenever this flag is true.
        /// </summary>
        public bool SeperateMode { get; set; }

        public ARComponent()
        {
            m_trackableHandlers = new List<TrackableEventHandlerAbstract>();
            SeperateMode = true;

            _logger = Debugs.Log.AR;
        }

        public virtual void Start()
        {
            ARCameraSettings settings = new ARCameraSettings();

            settings.m_vuforiaSettings = new VuforiaSettings()
            {
                cameraDeviceMode = Vuforia.CameraDevice.CameraDeviceMode.MODE_DEFAULT,
                cameraDirection = Vuforia.CameraDevice.CameraDirection.CAMERA_BACK,
                delayedLoadingObjectDatasets = false,
                maxTrackedImages = 1,
                maxTrackedObjects = 1,
                mirrorVideoBackground = Vuforia.VuforiaRenderer.VideoBackgroundReflection.DEFAULT,
                worldCenter = null,
                worldCenterMode = Vuforia.VuforiaAbstractBehaviour.WorldCenterMode.FIRST_TARGET
            };
            // Only the avatar and object layers receive touch events through the UI camera.
            settings.m_colliderMask = Cyvezo.Common.Utilities.LayerMaskHelper.OnlyIncluding(Assets.Scripts.Defines.LayerManager.AvatarLayer, Assets.Scripts.Defines.LayerManager.ObjectLayer);
            // The hook runs before Init, so any changes a subclass makes are the ones ARCamera
            // applies.
            AdjustARSettings(settings);

            m_arCam = ARCamera.Instance;
            m_arCam.Init(settings);
            m_arCam.RegisterInitErrorCallback(VuforiaInitErrorCallback);
            m_arCam.RegisterInitializedCallback(VuforiaInitedCallback);


            // Audio goes through the AR camera's listener while the session runs; Stop restores
            // the previous listener with RecoverListener.
            Cyvezo.Common.Singleton<Assets.Scripts.Sys.SoundManager>.Instance.SwitchListener(m_arCam.Listener);
        }

        protected virtual void AdjustARSettings(ARCameraSettings settings) { }

        public virtual void Stop()
        {
            Cyvezo.Common.Singleton<Assets.Scripts.Sys.SoundManager>.Instance.RecoverListener();

            if (m_seperationMode != null)
            {
                m_seperationMode.Dispose();
                m_seperationMode = null;
            }

            foreach (var item in m_trackableHandlers)
            {
                // Each handler is unsubscribed before its GameObject is destroyed, so no state
                // change can reach this component afterwards.
                item.OnStateChanged -= h_OnStateChanged;
                UnityEngine.GameObject.Destroy(item.gameObject);
            }
            m_trackableHandlers.Clear();

            if (m_arCam != null)
            {
                // The init-error callback stays registered until here. The initialized callback is
                // removed here too in case Vuforia never finished initialising.
                m_arCam.UnregisterInitErrorCallback(VuforiaInitErrorCallback);
                m_arCam.UnregisterInitializedCallback(VuforiaInitedCallback);

                m_arCam.UnInit();
                // Clearing the reference also makes a late VuforiaInitedCallback skip its
                // unregister step.
                m_arCam = null;
            }

            if (_loadCoroutine != null)
            {
                MainThread.Instance.StopCoroutine(_loadCoroutine);
                _loadCoroutine = null;
            }

            if (_arLoader != null)
            {
                _arLoader.Unload();
                _arLoader = null;
            }

            m_currentHandler = null;

            // Drops every subscriber, so callers must subscribe again after the next Start.
            OnARInitCallback = null;

            // Tap-to-focus is enabled again only at the end of a successful database load.
            ARUtils.EnableTapToFocus = false;
        }

        public void Update()
        {
            ARUtils.TapFocusCheck();
        }

        public TrackableEventHandlerAbstract Current
        {
            get
            {
                // A handler whose resources are ready takes priority. Otherwise the separation
                // controller's choice is used when SeperateMode is on, and null is returned when
                // it is off.
                if (m_currentHandler != null)
                    return m_currentHandler;

                if (SeperateMode)
                    return m_seperationMode.Current;

                return null;
            }
        }

        /// <summary>
        /// 翻转摄像头
        /// </summary>
        public bool ToggleCameraDirection()
        {
            return ARUtils.ToggleCameraDirection();
        }

        /// <summary>
        /// 重置分离模式
        /// </summary>
        public void ResetSeperationMode()
        {
            if (SeperateMode)
                m_seperationMode.Reset();
        }

        public void PauseSeperationControl(bool paused)
        {
            if (SeperateMode)
            {
                m_seperationMode.Pause(paused);
            }
        }

        public string GetResPath(string trackableName)
        {
            return Database.GetArtAssetName(trackableName);
        }

        public string GetScreenName(string trackableName)
        {
            return Database.GetScreenName(trackableName);
        }

        public event TaskDelegate OnARInitCallback;

        protected void TriggerCallback(TaskResult result)
        {
            if (OnARInitCallback == null)
                return;

            // The component is passed as the sender, with no extra data.
            OnARInitCallback(this, result, null);
        }

        #region private

        private ARCamera m_arCam;
        private TrackableEventHandlerAbstract m_currentHandler;
        private SeperationModeController m_seperationMode;
        private List<TrackableEventHandlerAbstract> m_trackableHandlers;

        protected Logger _logger;

        /// <summary>
        /// Qualcomm已经初始化完成的回调
        /// </summary>
        private void VuforiaInitedCallback()
        {
            if (m_arCam != null)
            {
                // Unregistering makes this callback one-shot, so a repeated init cannot create a
                // second controller or start a second load.
                m_arCam.UnregisterInitializedCallback(VuforiaInitedCallback);
            }

            if (SeperateMode)
            {
                m_seperationMode = new SeperationModeController(new SeperateTouchGlobalParams(this));
            }

            // 10% marks Vuforia as ready; the database load then fills the bar up to 90%.
            Singleton<Assets.Scripts.UI.LoadingScreenModule>.Instance.SetProgress(0.1f);

            LoadARDB();
        }

        /// <summary>
        /// Qualcomm初始化错误回调
        /// </summary>
        private void VuforiaInitErrorCallback(Vuforia.VuforiaUnity.InitError err)
        {
            _logger.PrintError("ARCompoent:Vuforia初始化失败:" + err.ToString());

            TriggerCallback(TaskResult.Fail(-1));
        }

        #endregion

        #region AR识频数据库相关

        protected abstract IARDatabase Database { get; }

        /// <summary>
        /// 用于载入ARDB的类
        /// </summary>
        private ARLoader _arLoader;

        private UnityEngine.Coroutine _loadCoroutine;

        /// <summary>
        /// 加载AR识别库
        /// </summary>
        private void LoadARDB()
        {
            // ARManager returns a loader tied to this component as its IARGoLoader; if none is
            // available, the failure is reported and no loading starts.
            _arLoader = Singleton<ARManager>.Instance.GetLoader(this);
            if (_arLoader == null)
            {
                _logger.PrintError("ARCompoent:无法获得ARLoader");

                TriggerCallback(TaskResult.Fail(-1));

                return;
            }

            // This class is not a MonoBehaviour, so the coroutine is hosted on MainThread.
            _loadCoroutine = MainThread.Instance.StartCoroutine(WaitLoadAR(_arLoader.Load(Database.GetRes())));
        }

        private IEnumerator WaitLoadAR(ITask<List<TrackableEventHandlerAbstract>> task)
        {
            // Polls once per frame, because yielding a plain value waits a single frame.
            while (task.Status == TaskStatus.TS_PENDING)
            {
                Singleton<Assets.Scripts.UI.LoadingScreenModule>.Instance.SetProgress(0.1f + (ARDB_LOAD_TOTALPROGRESS * task.Progress));

                yield return 1;
            }

            // Any status other than pending or failed is treated as success.
            if (task.Status == TaskStatus.TS_FAILED)
            {
                OnARDBLoadError();
                yield break;
            }

            // Handlers are wired before the bar finishes, so tracking works while the loading
            // screen is still showing.
            OnARDBLoadSuccess(task.Result);

            yield return new UnityEngine.WaitForSeconds(1f);

            // SetProgress returns how many seconds the bar needs to reach the value, and the
            // coroutine waits that long before going on to 100%.
            float time = Singleton<Assets.Scripts.UI.LoadingScreenModule>.Instance.SetProgress(0.9f);
            _logger.PrintInfo("ARComponent:需要等待{0}秒进入90%", time);
            yield return new UnityEngine.WaitForSeconds(time);

            time = Singleton<Assets.Scripts.UI.LoadingScreenModule>.Instance.SetProgress(1f);
            _logger.PrintInfo("ARComponent:需要等待{0}秒进入100%", time);
            // After the 100% step the coroutine waits a fixed 0.3 s and does not use the time
            // returned by SetProgress.
            yield return new UnityEngine.WaitForSeconds(0.3f);

            ARUtils.EnableTapToFocus = true;
            // Focus is switched on and triggered once, only after the database is ready, just
            // before success is reported.
            ARUtils.TriggerFocus();

            TriggerCallback(TaskResult.Success());
        }

        private void OnARDBLoadError()
        {
            TriggerCallback(TaskResult.Fail(-1));
        }

        private void OnARDBLoadSuccess(List<TrackableEventHandlerAbstract> loadedList)
        {
            m_trackableHandlers.AddRange(loadedList);

            // When SeperateMode is on, each handler is also registered with the separation
            // controller. Every handler is subscribed to state changes, and Stop removes these
            // subscriptions.
            foreach (var handler in m_trackableHandlers)
            {
                if (SeperateMode)
                {
                    m_seperationMode.AddHandler(handler);
                }

                handler.OnStateChanged += h_OnStateChanged;
            }
        }

        private void h_OnStateChanged(TrackableEventHandlerAbstract sender, TrackableEventHandlerAbstract.Status status)
        {
            // NotFound from any handler clears Current, even if that handler is not the current
            // one: if A is ready and B is then lost, Current becomes null. FoundAndLoadingRes
            // leaves the previous value in place.
            switch (status)
            {
                case TrackableEventHandlerAbstract.Status.NotFound:
                    m_currentHandler = null;
                    break;
                case TrackableEventHandlerAbstract.Status.FoundAndLoadingRes:
                    break;
                case TrackableEventHandlerAbstract.Status.FoundAndResReady:
                    m_currentHandler = sender;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region ITouchControls

        /// <summary>
        /// These defaults reach touch control only through the explicit ITouchControlGlobalParams
        /// members below; subclasses override them to tune sensitivity and speed.
        /// </summary>
        protected virtual float TouchControl_ScaleSensitive
        {
            get
            {
                return 0.2f;
            }
        }

        protected virtual float TouchControl_RotationX_Sensitive
        {
            get
            {
                return 0.8f;
            }
        }

        protected virtual float TouchControl_RotationY_Sensitive
        {
            get
            {
                return 0.5f;
            }
        }

        protected virtual float TouchControl_MoveSpeed
        {
            get
            {
                return 20f;
            }
        }

        protected virtual float TouchControl_ScaleSpeed
        {
            get
            {
                return 5f;
            }
        }

        protected virtual float TouchControl_RotationX_Speed
        {
            get
            {
                return 20f;
            }
        }

        protected virtual float TouchControl_RotationY_Speed
        {
            get
            {
                return 110f;
            }
        }
        #endregion

        #region 资源加载

        /// <summary>
        /// 由ModelCorrectHandle用来异步加载GameObject
        /// </summary>
        ITask<UnityEngine.GameObject> IARGoLoader.LoadGo(string path)
        {
            // The task stays pending until AssetLoader2 calls back. It fails with code 1 if the
            // asset is missing or is not a GameObject.
            AsyncTask<UnityEngine.GameObject> task = new AsyncTask<UnityEngine.GameObject>(path);

            Cyvezo.Common.Singleton<AssetLoader2>.Instance.Load(path, (UnityEngine.Object asset) =>
            {
                if (asset == null)
                {
                    task.Fail(1);
                    return;
                }

                UnityEngine.GameObject go = asset as UnityEngine.GameObject;
                if (go == null)
                {
                    task.Fail(1);
                    return;
                }

                // The loaded asset itself is returned; no instance is created here.
                task.Success(go);
            });

            return task;
        }

        #endregion

        #region ITouchControlGlobalParams

        /// <summary>
        /// These explicit members forward to the virtual properties, so subclass overrides take
        /// effect without the values being exposed publicly.
        /// </summary>
        float ITouchControlGlobalParams.ScaleSensitive
        {
            get { return this.TouchControl_ScaleSensitive; }
        }

        float ITouchControlGlobalParams.RotationX_Sensitive
        {
            get { return this.TouchControl_RotationX_Sensitive; }
        }

        float ITouchControlGlobalParams.RotationY_Sensitive
        {
            get { return this.TouchControl_RotationY_Sensitive; }
        }

        float ITouchControlGlobalParams.MoveSpeed
        {
            get { return this.TouchControl_MoveSpeed; }
        }

        float ITouchControlGlobalParams.ScaleSpeed
        {
            get { return this.TouchControl_ScaleSpeed; }
        }

        float ITouchControlGlobalParams.RotationX_Speed
        {
            get { return this.TouchControl_RotationX_Speed; }
        }

        float ITouchControlGlobalParams.RotationY_Speed
        {
            get { return this.TouchControl_RotationY_Speed; }
        }

        #endregion
    }
}
