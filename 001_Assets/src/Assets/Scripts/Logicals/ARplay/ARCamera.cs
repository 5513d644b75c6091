/*
 * Owns a single AR camera GameObject as a singleton and forwards Vuforia lifecycle callbacks to
 * the VuforiaBehaviour held by QualcommManager. The parameterless OnInit loads the camera prefab,
 * keeps it across scene loads and leaves it inactive. OnInit with ARCameraSettings does nothing
 * unless that object exists. It then applies the Vuforia settings and the UI collider mask before
 * activating the object. OnUnInit deactivates the object, destroying the instance removes it, and
 * the register methods do nothing while no QualcommManager instance exists.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    public class ARCamera : Singleton<ARCamera>
    {
        private GameObject m_go;
        private UnityEngine.AudioListener m_audioListener;

        public UnityEngine.AudioListener Listener
        {
            get
            {
                return m_audioListener;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();

            CreateGo();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            // A null or wrongly typed parameter is logged and the camera stays inactive.
            ARCameraSettings settings = param as ARCameraSettings;
            if (settings == null)
            {
                LogError("提供的参数必须是ARCameraSettings类型");
                return;
            }

            // If the prefab failed to load, configuration and activation are both skipped.
            if (m_go == null)
                return;

            // This overwrites whatever key the caller put into the settings, before they are
            // applied.
            settings.m_vuforiaSettings.vuforiaLicenseKey = "YOUR_VUFORIA_LICENSE_KEY";
            Config(settings);

            // Activation comes after Config, so the object is only enabled once the settings are
            // in place.
            Start();
        }

        protected override void OnUnInit()
        {
            Stop();

            base.OnUnInit();
        }

        protected override void OnDestroyInstance()
        {
            if (m_go != null)
            {
                // DontDestroyOnLoad keeps this object alive across scenes, so it has to be
                // destroyed explicitly here.
                GameObject.Destroy(m_go);
                m_go = null;
            }

            m_audioListener = null;

            base.OnDestroyInstance();
        }

        /// <summary>
        /// 启动摄像机
        /// </summary>
        private void Start()
        {
            if (m_go != null)
            {
                m_go.SetActive(true);
            }
        }

        /// <summary>
        /// 停止摄像机
        /// </summary>
        private void Stop()
        {
            if (m_go != null)
            {
                m_go.SetActive(false);
            }
        }

        /// <summary>
        /// 创建AR摄像机的GameObject
        /// </summary>
        private void CreateGo()
        {
            if (m_go == null)
            {
                m_go = global::Common.Assets.AssetLoader.Instance.LoadResourceGo("AR/Camera", true, false);
                if (m_go == null)
                {
                    LogError("ARCamera:加载内建的AR摄像机go失败，返回null");
                    return;
                }

                // A missing AudioListener is only a warning, and Listener then returns null to
                // callers such as SoundManager.SwitchListener.
                m_audioListener = m_go.GetComponent<UnityEngine.AudioListener>();
                if (m_audioListener == null)
                {
                    LogWarning("ARCamera:没有找到AudioListener");
                }

                GameObject.DontDestroyOnLoad(m_go);

                // The object starts inactive and is switched on only by Start, after Config has
                // run.
                m_go.SetActive(false);
            }
        }

        private void Config(ARCameraSettings settings)
        {
            Cyvezo.ARFramework.Qualcomm.QualcommManager cyvezoQualcomm = Cyvezo.Common.MonoSingleton<Cyvezo.ARFramework.Qualcomm.QualcommManager>.Instance;
            cyvezoQualcomm.ApplySettings(settings.m_vuforiaSettings);

            UICamera uiCam = null;
            // Thanks to short-circuiting, GetComponent runs only when the camera exists. On
            // failure the Vuforia settings have already been applied, but the collider mask is
            // not.
            if (cyvezoQualcomm.Camera == null || (uiCam = cyvezoQualcomm.Camera.GetComponent<UICamera>()) == null)
            {
                LogError("ARCamera:未找到UICamera组件");
                return;
            }

            // Restricts which layers' colliders receive NGUI events from this camera.
            uiCam.eventReceiverMask = settings.m_colliderMask;
        }

        private Vuforia.VuforiaBehaviour ARBehavior
        {
            get
            {
                // Returns null instead of reading Instance when no manager exists, which makes
                // every register and unregister method below a silent no-op.
                if (!Cyvezo.Common.MonoSingleton<Cyvezo.ARFramework.Qualcomm.QualcommManager>.HasInstance)
                    return null;

                return Cyvezo.Common.MonoSingleton<Cyvezo.ARFramework.Qualcomm.QualcommManager>.Instance.VuforiaBehavior;
            }
        }

        public void RegisterInitializedCallback(Action callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.RegisterVuforiaInitializedCallback(callback);
            }
        }

        public void UnregisterInitializedCallback(Action callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.UnregisterVuforiaInitializedCallback(callback);
            }
        }

        public void RegisterInitErrorCallback(Action<Vuforia.VuforiaUnity.InitError> callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.RegisterVuforiaInitErrorCallback(callback);
            }
        }

        public void UnregisterInitErrorCallback(Action<Vuforia.VuforiaUnity.InitError> callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.UnregisterVuforiaInitErrorCallback(callback);
            }
        }

        public void RegisterStartedCallback(Action callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.RegisterVuforiaStartedCallback(callback);
            }
        }

        public void UnRegisterStartedCallback(Action callback)
        {
            if (ARBehavior != null)
            {
                ARBehavior.UnregisterVuforiaStartedCallback(callback);
            }
        }

        private void DestroyDatasets()
        {
            Vuforia.ObjectTracker objectTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            if (objectTracker == null)
                return;

            // Returns quietly when no ObjectTracker is available; otherwise all data sets on the
            // tracker are destroyed.
            objectTracker.DestroyAllDataSets(true);
        }
    }

    /// <summary>
    /// Plain settings bag that callers pass to ARCamera.Init; ARCamera rejects any other parameter
    /// type.
    /// </summary>
    public class ARCameraSettings
    {
        public Cyvezo.ARFramework.Qualcomm.VuforiaSettings m_vuforiaSettings;
        public LayerMask m_colliderMask;
    }
}
