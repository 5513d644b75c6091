/*
 * Drives the paint game's lifecycle. Init needs a product code; it loads the product's dependency
 * file, pushes the paint UI, sets up the camera fader and the colour recorder, and calls
 * LoadFinish, while a bad code or a failed load shows an alert and exits instead. StartAR and
 * StopAR switch AR mode, guarded by m_inARMode; PaintAR is built on the first StartAR and reused
 * afterwards. The AR init callback either stops AR on error or hides loading, pushes the scanning
 * UI and reports entering entertainment. UnInit undoes Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.Games.Paint.UI;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;

using SolroRel.ABSystem;
using SolroRel.Core;

using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;

using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Paint
{
    class PaintGame : Game
    {
        public override string Name
        {
            get
            {
                return "paint";
            }
        }

        /// <summary>
        /// True from StartAR until StopAR or UnInit; OnUpdate ticks m_ar only while it is set.
        /// </summary>
        private bool m_inARMode = false;
        /// <summary>
        /// Set only after a successful AR init, so StopAR reports leaving entertainment only when
        /// entering was reported.
        /// </summary>
        private bool m_entered;
        private Product _product = null;
        private PaintAR m_ar = null;

        // 当前支持保存一个画
        private PaintRecorder m_recorder = null;
        private string _depFilePath = null;

        public override void Init(object param)
        {
            // Null or any non-string param becomes null through the "as" cast and takes the
            // failure path.
            string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                LogError("参数无效，必须提供productcode作为启动参数");
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                AlertModule.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }
            _product = ProductManager.Instance.GetProduct(productCode);
            // The path is kept so that UnInit unloads the same dependency file.
            _depFilePath = _product.GetAbsolutePath("dep.all");
            try
            {
                AssetLoader2.Instance.LoadDepFile(_depFilePath);
            }
            catch (Exception ex)
            {
                LogError("加载dep.all失败,ex={0}", ex.ToString());
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                AlertModule.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }

            PlayUISoundModule.Instance.Load(PlayUISoundModule.SoundType.Click);

            NGUIManager.Instance.Push<PaintUIPanel>("Prefabs/UI/Paint/PaintUI");

            var fader = CameraFader.Instance;
            fader.UIDepth = 5000;
            fader.UIResourcePath = "UI/Paint/CamFadePanel";

            // The recorder is shared through PaintUtils.Recorder and released again in UnInit.
            m_recorder = new PaintRecorder("color_record.bytes", PaintVars.RecordDir);
            m_recorder.Init();
            PaintUtils.Recorder = m_recorder;
            PaintUtils.ShaderParam_Brightness = 1.2f;
            PaintUtils.SetEmptyShader("Mobile/Bumped Specular");
            PaintUtils.SetPaintShaderPrefix("Custom/CameraTargetPatch");
            // Reached only when both checks above pass, because each failure path returns before
            // this.
            LoadFinish();
        }

        public override void UnInit()
        {
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.Click);
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto);

            AssetLoader2.Instance.UnloadDepFile(_depFilePath);
            if (m_ar != null)
            {
                m_ar.Stop();
                m_ar = null;
                m_inARMode = false;
            }
            PaintUtils.Recorder = null;
            CameraFader.DestroyInstance();

            if (m_recorder != null)
            {
                m_recorder.UnInit();
                m_recorder = null;
            }
            NGUIManager.Instance.Pop();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (m_inARMode)
            {
                m_ar.Update();
            }
        }

        public Product Product { get { return _product; } }
        public PaintAR AR { get { return m_ar; } }

        public void StartAR()
        {
            if (m_inARMode)
            {
                CyvezoDebug.LogError("Game:已在AR模式下，无法重复开启AR");
                return;
            }
            // The flag is set before m_ar.Start, so a second call during the delayed start is
            // refused.
            m_inARMode = true;
            if (m_ar == null)
            {
                string dbFile = Path.Combine(_product.ResRootDir, "ardb.bytes");
                m_ar = new PaintAR(dbFile);
            }
            // Removed first, so the callback is added once however often StartAR runs.
            m_ar.OnARInitCallback -= OnARInitCallback;
            m_ar.OnARInitCallback += OnARInitCallback;
            m_ar.Start();
        }

        public void StopAR()
        {
            if (!m_inARMode)
            {
                CyvezoDebug.LogError("Game:当前不在AR模式，无需StopAR");
                return;
            }
            // m_inARMode is still true when OnARInitCallback calls this after an error, so that
            // path passes the guard.
            m_ar.Stop();
            m_inARMode = false;
            if (m_entered)
            {
                m_entered = false;
                TimeRestrictionModule.Instance.OnLeaveEntertainment();
            }

            // Runs the loading-screen progress to the end after AR stops.
            StartCoroutine(WaitARUnloadFinish());
        }

        private void OnARInitCallback(object sender, ITaskResult result, object userData = null)
        {
            // Any non-zero ErrorCode counts as failure.
            if (result.ErrorCode != 0)
            {
                LogError("AR启动失败:" + result.Msg);
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                AlertModule.Instance.Show("AR摄像头启动失败，返回主界面", 5);
                StopAR();
                return;
            }
            
            Log("AR启动成功");
            //现在AR可以启动了，把刚才启动时应该出现的ui给加载出来。
            LoadingScreenModule.Instance.HideLoading();

            PlayUISoundModule.Instance.Load(PlayUISoundModule.SoundType.Click);
            PlayUISoundModule.Instance.Load(PlayUISoundModule.SoundType.TakePhoto);

            // UI要放在AR启动后再等待显示出来
            NGUIManager.Instance.Push<PaintScanningUIPanel>("Prefabs/UI/Paint/PaintScanningUI");

            // Paired with OnLeaveEntertainment in StopAR through m_entered.
            TimeRestrictionModule.Instance.OnEnterEntertainment();
            m_entered = true;
        }

        private System.Collections.IEnumerator WaitARUnloadFinish()
        {
            // SetProgress returns a duration, and the coroutine waits that long before the next
            // step.
            float time = LoadingScreenModule.Instance.SetProgress(0.2f);
            yield return new WaitForSeconds(time);
            time = LoadingScreenModule.Instance.SetProgress(1);
            yield return new WaitForSeconds(time);

            //卸载完成以后隐藏loadingUi
            LoadingScreenModule.Instance.HideLoading();
        }
    }
}
