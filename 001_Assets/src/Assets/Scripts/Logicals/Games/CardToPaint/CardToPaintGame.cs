/*
 * Entry point of the card-to-paint game. Init checks the product code parameter and loads the
 * product's dep.all through AssetLoader2. It then sets up the paint recorder and shader settings
 * on PaintUtils and starts CardToPaintAR with ardb.bytes from the product's resource root. The AR
 * init callback either alerts and exits, or loads UI sounds, pushes the scanning panel, enters
 * time-restricted entertainment and calls LoadFinish. UnInit undoes these steps, popping the panel
 * only if it was pushed.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.CardToPaint.UI;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using SolroRel.Core;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using System.IO;

namespace Assets.Scripts.Logicals.Games.CardToPaint
{
    internal class CardToPaintGame : Game, IARGame
    {
        private Products.Model.Product _product;

        private CardToPaintAR m_ar;
        private PaintRecorder m_recorder;
        private string _depFilePath;
        /// <summary>
        /// True only after the scanning panel was pushed on a successful AR start. UnInit pops the
        /// NGUI stack and leaves entertainment only in that case.
        /// </summary>
        private bool m_scanningPushed;

        public CardToPaintGame()
        {
        }

        public override string Name
        {
            get
            {
                return "cardtopaint";
            }
        }

        public override void Init(object param)
        {
            // The parameter must be a non-empty string. A non-string parameter becomes null
            // through the as cast and takes the failure path.
            string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                LogError("参数无效，必须提供productcode作为启动参数");

                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5f);
                GameUtils.ExitGame();

                return;
            }

            _product = Singleton<ProductManager>.Instance.GetProduct(productCode);
            _depFilePath = _product.GetAbsolutePath("dep.all");
            try
            {
                // If the dep file fails to load, the exception is caught, an alert shows for 5 s
                // and the game exits. The recorder and AR component are never created, so they
                // stay null for UnInit.
                Singleton<AssetLoader2>.Instance.LoadDepFile(_depFilePath);
            }
            catch (Exception e)
            {
                LogError("加载dep.all失败,ex={0}", e.ToString());

                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5f);
                GameUtils.ExitGame();

                return;
            }

            m_recorder = new PaintRecorder("color_record.bytes", Defines.CardToPaint.CardToPaintVars.RecordDir);
            m_recorder.Init();
            // The recorder is published on PaintUtils for the paint code to use. UnInit clears
            // this reference before uninitialising the recorder.
            PaintUtils.Recorder = m_recorder;
            PaintUtils.ShaderParam_Brightness = 1.2f;

            PaintUtils.SetEmptyShader("Mobile/Bumped Specular");
            PaintUtils.SetPaintShaderPrefix("Custom/CameraTargetPatch");

            string cfgFile = Path.Combine(_product.ResRootDir, "ardb.bytes");
            m_ar = new CardToPaintAR(cfgFile);
            // Subscribes before Start so that a callback raised during Start is still received.
            m_ar.OnARInitCallback += OnARInitCallback;
            m_ar.Start();
        }

        public override void UnInit()
        {
            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.Click);
            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto);

            Singleton<AssetLoader2>.Instance.UnloadDepFile(_depFilePath);

            if (m_ar != null)
            {
                m_ar.Stop();
                m_ar = null;
            }

            PaintUtils.Recorder = null;
            if (m_recorder != null)
            {
                m_recorder.UnInit();
                m_recorder = null;
            }

            if (m_scanningPushed)
            {
                Singleton<NGUIManager>.Instance.Pop();
                m_scanningPushed = false;
                // Pairs with OnEnterEntertainment in the success path of the AR callback.
                Singleton<TimeRestrictionModule>.Instance.OnLeaveEntertainment();
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (m_ar != null)
            {
                m_ar.Update();
            }
        }



        public Products.Model.Product Product
        {
            get { return _product; }
        }

        public IARComponent AR
        {
            get
            {
                return m_ar;
            }
        }

        private void OnARInitCallback(object sender, ITaskResult result, object userData = null)
        {
            // On failure, m_ar is kept here. It is stopped later in UnInit.
            if (result.ErrorCode != 0)
            {
                LogError("AR启动失败:" + result.Msg);

                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
                Singleton<AlertModule>.Instance.Show("AR摄像头启动失败，返回主界面", 5f);
                GameUtils.ExitGame();

                return;
            }

            Log("AR启动成功");

            // UI sounds are loaded only after AR succeeds; UnInit unloads both sounds.
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.Click);
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.TakePhoto);

            // The scanning panel is pushed from this prefab path, and the flag records the push
            // for UnInit.
            Singleton<NGUIManager>.Instance.Push<ScanningUIPanel>("Prefabs/UI/CardToPaint/ScanningPanel", null);
            m_scanningPushed = true;

            Singleton<TimeRestrictionModule>.Instance.OnEnterEntertainment();

            LoadFinish();
        }
    }
}
