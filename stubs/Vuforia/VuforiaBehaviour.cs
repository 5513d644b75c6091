// Stand-in for Vuforia 6.x's VuforiaAbstractBehaviour / VuforiaBehaviour, VuforiaManager, VuforiaUnity and
// VuforiaRuntimeUtilities (the Vuforia SDK is not available here). Start-up is simulated: on the behaviour's first
// Start it "initialises" (any licence key is accepted, no licence logic), inits and starts the CameraDevice, creates
// and starts the ObjectTracker, then calls its initialized and started callbacks (a callback registered after that is
// called at once). A device without a camera (EngineHost.HasCamera false) fails instead: the init-error callbacks get
// INIT_NO_CAMERA_ACCESS and nothing starts; start-up is tried again in the frame after the behaviour is enabled again.
// Disabling the behaviour stops camera and tracker; enabling it again re-reads the settings and restarts them;
// destroying it de-initialises Vuforia. The private fields CameraDirection, CameraDeviceModeSetting and
// MirrorVideoBackground are the ones the app writes by reflection before start-up.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public abstract class VuforiaAbstractBehaviour : MonoBehaviour
    {
        public enum WorldCenterMode { SPECIFIC_TARGET, FIRST_TARGET, CAMERA }

        // Read at start-up; written by QualcommManager through reflection (names must stay).
        private CameraDevice.CameraDirection CameraDirection = CameraDevice.CameraDirection.CAMERA_DEFAULT;
        private CameraDevice.CameraDeviceMode CameraDeviceModeSetting = CameraDevice.CameraDeviceMode.MODE_DEFAULT;
        private VuforiaRenderer.VideoBackgroundReflection MirrorVideoBackground = VuforiaRenderer.VideoBackgroundReflection.DEFAULT;
        private WorldCenterMode mWorldCenterMode = WorldCenterMode.FIRST_TARGET;
        private TrackableBehaviour mWorldCenter;
        private string mAppLicenseKey;

        private readonly List<Action> m_initialized = new List<Action>(), m_started = new List<Action>();
        private readonly List<Action<VuforiaUnity.InitError>> m_initError = new List<Action<VuforiaUnity.InitError>>();
        private readonly List<IVideoBackgroundEventHandler> m_videoBg = new List<IVideoBackgroundEventHandler>();
        private bool m_hasStarted, m_startTried;

        public void SetAppLicenseKey(string key) { mAppLicenseKey = key; }
        public void SetWorldCenterMode(WorldCenterMode mode) { mWorldCenterMode = mode; }
        public void SetWorldCenter(TrackableBehaviour trackable) { mWorldCenter = trackable; }

        /// <summary>The effective mirroring: DEFAULT means mirrored for the front camera only.</summary>
        public VuforiaRenderer.VideoBackgroundReflection VideoBackGroundMirrored
        {
            get
            {
                var r = VuforiaRenderer.Instance.GetVideoBackgroundConfig().reflection;
                if (r != VuforiaRenderer.VideoBackgroundReflection.DEFAULT) return r;
                return CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT
                    ? VuforiaRenderer.VideoBackgroundReflection.ON : VuforiaRenderer.VideoBackgroundReflection.OFF;
            }
        }

        private bool IsUp => VuforiaManager.Instance.Owner == this && m_hasStarted;

        public void RegisterVuforiaInitializedCallback(Action callback) { m_initialized.Add(callback); if (IsUp) callback(); }
        public void UnregisterVuforiaInitializedCallback(Action callback) { m_initialized.Remove(callback); }
        public void RegisterVuforiaStartedCallback(Action callback) { m_started.Add(callback); if (IsUp) callback(); }
        public void UnregisterVuforiaStartedCallback(Action callback) { m_started.Remove(callback); }
        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { m_initError.Add(callback); }
        public void UnregisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { m_initError.Remove(callback); }

        public void RegisterVideoBgEventHandler(IVideoBackgroundEventHandler handler)
        {
            m_videoBg.Add(handler);
            if (IsUp) handler.OnVideoBackgroundConfigChanged();
        }
        public bool UnregisterVideoBgEventHandler(IVideoBackgroundEventHandler handler) => m_videoBg.Remove(handler);

        internal void NotifyVideoBgChanged()
        {
            foreach (var h in m_videoBg.ToArray()) Safe(h.OnVideoBackgroundConfigChanged);
        }

        private Vector3 m_trackedPosition;
        private Quaternion m_trackedRotation;

        /// <summary>While a target is tracked, tracking places the AR camera (the world centre is the first target):
        /// here always at the pose it started with, undoing what the app moved while no target was tracked.</summary>
        internal void PlaceForTracking()
        {
            transform.position = m_trackedPosition;
            transform.rotation = m_trackedRotation;
        }

        private void Start()
        {
            m_startTried = true;
            m_trackedPosition = transform.position;
            m_trackedRotation = transform.rotation;
            var mgr = VuforiaManager.Instance;
            if (mgr.Owner != null && mgr.Owner != this)
                Debug.LogWarning("Vuforia stand-in: a second VuforiaBehaviour starts; it takes over from " + mgr.Owner.name);
            if (!EngineHost.HasCamera)
            {
                Debug.Log("Vuforia stand-in: no camera, start-up fails with INIT_NO_CAMERA_ACCESS");
                foreach (var cb in m_initError.ToArray()) Safe(() => cb(VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS));
                return;
            }
            mgr.Owner = this;
            Debug.Log("Vuforia stand-in: initialised (licence key " + (string.IsNullOrEmpty(mAppLicenseKey) ? "missing" : "accepted") + ", no licence check)");
            CameraDevice.Instance.Reset();
            TrackerManager.Instance.Init();
            InitCamera();
            foreach (var cb in m_initialized.ToArray()) Safe(cb);
            if (this == null || mgr.Owner != this) return;
            m_hasStarted = true;
            Resume();
            foreach (var cb in m_started.ToArray()) Safe(cb);
        }

        /// <summary>Camera and renderer take the current settings (fields set by the app before start or re-enable).</summary>
        private void InitCamera()
        {
            CameraDevice.Instance.Init(CameraDirection);
            CameraDevice.Instance.SelectVideoMode(CameraDeviceModeSetting);
            VuforiaRenderer.Instance.Reset(MirrorVideoBackground);
        }

        private void Resume()
        {
            CameraDevice.Instance.Start();
            TrackerManager.Instance.GetTracker<ObjectTracker>()?.Start();
            NotifyVideoBgChanged();
        }

        // Disabling stops the camera and the tracker; enabling re-inits the camera with the current settings and
        // starts both again (or, after a failed start-up, tries the start-up again in the next frame, as a first
        // start-up runs: after the code that enabled the behaviour has registered its callbacks).
        private void OnEnable()
        {
            if (m_startTried && !m_hasStarted)
            {
                StartCoroutine(StartNextFrame());
                return;
            }
            if (!IsUp) return;
            InitCamera();
            Resume();
        }

        private System.Collections.IEnumerator StartNextFrame()
        {
            yield return null;
            Start();
        }

        private void OnDisable()
        {
            if (!IsUp) return;
            TrackerManager.Instance.GetTracker<ObjectTracker>()?.Stop();
            CameraDevice.Instance.Deinit();
        }

        private void OnDestroy()
        {
            var mgr = VuforiaManager.Instance;
            if (!ReferenceEquals(mgr.Owner, this)) return;
            CameraDevice.Instance.Reset();
            TrackerManager.Instance.Deinit();
            mgr.Owner = null;
        }

        internal static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class VuforiaBehaviour : VuforiaAbstractBehaviour { }

    public interface IVideoBackgroundEventHandler
    {
        void OnVideoBackgroundConfigChanged();
    }

    public class VuforiaManager
    {
        public static VuforiaManager Instance { get; } = new VuforiaManager();
        /// <summary>The behaviour that initialised Vuforia (Unity-null once destroyed, e.g. by EngineHost.Reset).</summary>
        internal VuforiaAbstractBehaviour Owner;
        public bool Initialized => Owner != null;
    }

    public static class VuforiaRuntimeUtilities
    {
        public static bool IsVuforiaEnabled() => true;
    }

    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_SUCCESS, INIT_ERROR, INIT_DEVICE_NOT_SUPPORTED, INIT_NO_CAMERA_ACCESS,
            INIT_LICENSE_ERROR_MISSING_KEY, INIT_LICENSE_ERROR_INVALID_KEY, INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT,
            INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT, INIT_LICENSE_ERROR_CANCELED_KEY, INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH,
            INIT_EXTERNAL_DEVICE_NOT_DETECTED,
        }
        public enum VuforiaHint { HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, HINT_MAX_SIMULTANEOUS_OBJECT_TARGETS, HINT_DELAYED_LOADING_OBJECT_DATASETS }
        public enum StorageType { STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }

        static readonly Dictionary<VuforiaHint, int> s_hints = new Dictionary<VuforiaHint, int>();
        static VuforiaUnity() { EngineHost.OnReset += () => s_hints.Clear(); }

        public static bool SetHint(VuforiaHint hint, int value) { s_hints[hint] = value; return true; }
        internal static int GetHint(VuforiaHint hint, int fallback) => s_hints.TryGetValue(hint, out var v) ? v : fallback;
    }

    // Abstract bases of the project's copies of Vuforia package scripts (001_Assets/src/Vuforia/*.cs); nothing more is called.
    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }
}
