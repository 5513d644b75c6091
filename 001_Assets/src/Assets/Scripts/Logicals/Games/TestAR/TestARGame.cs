/*
 * Runs a test AR game. Init sets the loading bar to 10%, configures the shared AR camera to track
 * one image and one object, registers the Vuforia callbacks, and routes audio through the camera's
 * listener. When Vuforia reports it is initialized, a coroutine steps the loading bar through 20%,
 * 80% and 100%, loads the main panel, signals load finish and enables tap-to-focus. An init error
 * shows an alert and exits the game. UnInit undoes these steps in turn and destroys the UI.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cyvezo.Common;
using Common.Assets;
using Cyvezo.Common.Utilities;
using Cyvezo.NGUI;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Qualcomm;

using Assets.Scripts.Defines;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.TestAR;
using Assets.Scripts.Logicals.Games.TestAR.UI;

namespace Assets.Scripts.Logicals.Games.TestAR
{
    internal class TestARGame : Game
    {

        private class Vars
        {
            /// <summary>
            /// Resource path of the main panel prefab that InitUI loads.
            /// </summary>
            public const string mainUIPanel = "Games/TestARGame/TestARPanel";
        }

        private ARCamera m_arCam;

        private TestARGameUIPanel m_mainPanel;


        public override string Name
        {
            get { return "testAR"; }
        }

        public override void Init(object param)
        {
            Singleton<LoadingScreenModule>.Instance.SetProgress(0.1f);

            //初始化摄像机，加载数据库资源
            var arCameraSettings = new ARCameraSettings()
            {
                m_vuforiaSettings = new VuforiaSettings()
                {
                    cameraDirection = Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT,// 前后摄像头
                    cameraDeviceMode = Vuforia.CameraDevice.CameraDeviceMode.MODE_DEFAULT,//缺省摄像头
                    worldCenter = null,
                    worldCenterMode = Vuforia.VuforiaAbstractBehaviour.WorldCenterMode.FIRST_TARGET,
                    delayedLoadingObjectDatasets = false,
                    maxTrackedImages = 1,
                    maxTrackedObjects = 1,
                    mirrorVideoBackground = Vuforia.VuforiaRenderer.VideoBackgroundReflection.DEFAULT
                },
                m_colliderMask = LayerMaskHelper.OnlyIncluding(LayerManager.AvatarLayer, LayerManager.ObjectLayer)// 碰撞层
            };
            m_arCam = ARCamera.Instance;
            m_arCam.Init(arCameraSettings);
            // These three callbacks are removed one by one in UnInit, so any callback added here
            // needs a matching removal there.
            m_arCam.RegisterInitializedCallback(VuforiaInitedCallback);
            m_arCam.RegisterInitErrorCallback(VuforiaInitErrorCallback);
            m_arCam.RegisterStartedCallback(VuforiaStartedCallback);
            // Audio goes through the AR camera's listener until UnInit calls RecoverListener.
            SoundManager.Instance.SwitchListener(m_arCam.Listener);
        }

        public override void UnInit()
        {
            SoundManager.Instance.RecoverListener();

            // Cleared here; the only place this class sets it to true is the end of WaitToLoad.
            ARUtils.EnableTapToFocus = false;
            if (m_arCam != null)
            {
                // The AR camera outlives the game, so its callbacks are handed back here.
                m_arCam.UnregisterInitializedCallback(VuforiaInitedCallback);
                m_arCam.UnregisterInitErrorCallback(VuforiaInitErrorCallback);
                m_arCam.UnRegisterStartedCallback(VuforiaStartedCallback);
                m_arCam.UnInit();
                m_arCam = null;
            }

            DestroyUI();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Called every frame whatever the load state is. ARUtils.EnableTapToFocus is the only
            // switch this class changes for it.
            ARUtils.TapFocusCheck();
        }

        #region -Vuforia回调-
        private void VuforiaInitedCallback()
        {
            Log("====VuforiaInitialized开始加载AR数据库及对应程序组件====");
            // The UI loads in a coroutine so the loading bar can advance between waits.
            StartCoroutine(WaitToLoad());
        }

        private void VuforiaInitErrorCallback(Vuforia.VuforiaUnity.InitError error)
        {
            LogError("Vuforia初始化失败:" + error);
            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            AlertModule.Instance.Show("AR初始化失败，返回主界面", 5f);
            // Stops a running WaitToLoad before exiting, so the panel is not loaded after the game
            // has been left.
            StopAllCoroutine();
            GameUtils.ExitGame();
        }

        private void VuforiaStartedCallback()
        {}
        #endregion

        private void InitUI()
        {
            m_mainPanel = Singleton<AssetLoader>.Instance.LoadResourceGo<TestARGameUIPanel>(Vars.mainUIPanel, true, false);
            // If the prefab is missing, the error is logged and no panel is shown. WaitToLoad
            // still calls LoadFinish afterwards.
            if (m_mainPanel == null)
            {
                LogError("没有找到主界面资源");
                return;
            }
            m_mainPanel.Show(true);
        }

        private void DestroyUI()
        {
            if (m_mainPanel != null)
            {
                // m_mainPanel is cleared so that a second DestroyUI call does nothing.
                UnityEngine.Object.Destroy(m_mainPanel.gameObject);
                m_mainPanel = null;
            }
        }

        /// <summary>
        /// SetProgress returns how many seconds the bar needs to reach the new value, and the
        /// coroutine waits that long. Example: if reaching 20% takes 0.5 s, it waits 0.5 s. It then
        /// sets 0.8, logs 0.8 × 100 = 80, and waits the returned time. For 100% it waits a fixed
        /// 0.1 s instead.
        /// </summary>
        private IEnumerator WaitToLoad()
        {
            float time = Singleton<LoadingScreenModule>.Instance.SetProgress(0.2f);
            Log("需要等待{0}秒进入20%进度", time);
            yield return new WaitForSeconds(time);
            float t = Time.realtimeSinceStartup;
            float progress = 0.8f;
            time = Singleton<LoadingScreenModule>.Instance.SetProgress(progress);
            Log("需要等待{0}秒进入{1}%", time, progress * 100);
            yield return new WaitForSeconds(time);
            time = Singleton<LoadingScreenModule>.Instance.SetProgress(1f);
            Log("需要等待{0}秒进入100%", time);
            yield return new WaitForSeconds(0.1f);
            InitUI();
            LoadFinish();

            //开启tapToFocus
            ARUtils.EnableTapToFocus = true;
            // Focus is triggered once through the AR manager's SDK after the UI is up.
            Singleton<ARManager>.Instance.Sdk.TriggerFocus();
        }
    }
}
