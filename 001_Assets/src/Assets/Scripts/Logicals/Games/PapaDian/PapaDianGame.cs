/*
 * Runs a card-scanning AR game session. Init takes a product code, loads that product's dependency
 * file, then creates and starts a PapaDianAR on the product's ardb.bytes, and OnUpdate pumps that
 * component each frame while it exists. The rest of startup happens only when the AR init callback
 * reports a zero error code: the scan UI is pushed, the time-restricted entertainment state is
 * entered, tracking events are subscribed, UI sounds are loaded and LoadFinish is called. An empty
 * product code, an exception from the dependency file or a nonzero AR error shows an alert and
 * exits. Resource-ready events feed OnResFileLoad, which keeps at most five handlers' resources
 * loaded, and UnInit undoes startup, using _ar and _scanUIPushed to skip steps never reached.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Common.EventBus;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using SolroRel.Core;
using Common.Assets;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.PapaDian
{
    class PapaDianGame : Game, IARGame
    {
        /// <summary>
        /// Handlers whose resources are loaded, oldest first; OnResFileLoad appends at the end and
        /// evicts from index 0.
        /// </summary>
        private List<TrackableEventHandlerAbstract> _loadedResList = new List<TrackableEventHandlerAbstract>();
        
        private PapaDianAR _ar;
        private string _depFilePath;
        private Product _product;
        /// <summary>
        /// Set only after the scan UI is pushed on AR success, so UnInit pops the UI and leaves the
        /// entertainment state only when both were entered.
        /// </summary>
        private bool _scanUIPushed;
        /// <summary>
        /// 名称，应与目录名一致
        /// </summary>
        public override string Name { get { return "papadian"; } }

        /// <summary>
        /// AR组件接口
        /// </summary>
        public IARComponent AR { get { return _ar; } }

         /// <summary>
        /// 产品数据
        /// </summary>
        public PaPaDianProductData Data { get; private set; }

        /// <summary>
        /// 执行初始化
        /// </summary>
        /// <param name="param"></param>
        public override void Init(object param)
        {
            // A parameter that is not a string becomes null here, so it aborts startup like an
            // empty code.
            string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                LogError("参数无效，必须提供productcode作为启动参数");
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                // Returning here leaves _ar null, so OnUpdate never pumps an AR component and
                // UnInit skips stopping one.
                return;
            }

            //产品配置
            _product = ProductManager.Instance.GetProduct(productCode);
            //读取依赖文件
            _depFilePath = _product.GetAbsolutePath("dep.all");
            try
            {
                AssetLoader2.Instance.LoadDepFile(_depFilePath);
            }
            catch (System.Exception ex)
            {
                LogError("加载dep.all失败,ex={0}", ex.ToString());
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }

            //AR
            string databasePath = Path.Combine(_product.ResRootDir, "ardb.bytes");
            _ar = new PapaDianAR(databasePath);
            // Subscribed before Start so a result raised during Start still reaches
            // OnARInitCallback, which completes startup.
            _ar.OnARInitCallback += this.OnARInitCallback;
            _ar.Start();

            //数据
            Data = new PaPaDianProductData();
            Data.obtainUrl = @"http://www.cardstore.example/cards/";
            Data.tips = @"将卡片放置在框内";
        }

        /// <summary>
        /// 退出游戏，应在这里释放一切资源
        /// </summary>
        public override void UnInit()
        {
            //事件监听
            UnsubscribeEvents();

            // Releases the dependency file loaded in Init.
            AssetLoader2.Instance.UnloadDepFile(_depFilePath);
            _product = null;
            if (_ar != null)
            {
                // Stopped and nulled so OnUpdate no longer drives it.
                _ar.Stop();
                _ar = null;
            }

            if (_scanUIPushed)
            {
                // Matches the Push done in OnARInitCallback; the flag keeps a UI that was never
                // pushed from being popped.
                NGUIManager.Instance.Pop();
                _scanUIPushed = false;
                TimeRestrictionModule.Instance.OnLeaveEntertainment();
            }
            // Unloads the two sound types loaded on AR success.
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto);
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.Click);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // _ar is null before Init, after an AR init failure and after UnInit, so Update is
            // skipped in those states.
            if (_ar != null)
                _ar.Update();
        }
       

        /// <summary>
        /// 当资源加载完毕后应该调用这个函数
        /// </summary>
        /// <param name="handler"></param>
        public void OnResFileLoad(TrackableEventHandlerAbstract handler)
        {
            // A repeated report for the same handler is ignored, so the handler keeps its original
            // place in eviction order.
            if (!_loadedResList.Contains(handler))
            {
                _loadedResList.Add(handler);
            }

            //Note:只保留5个，超出时移除最早加载的
            if (_loadedResList.Count > 5)
            {
                // Reached when a sixth distinct handler arrives: Count is 6, the handler at index
                // 0 has its resources cleared and is removed, leaving 5. Each call adds at most
                // one handler, so this single removal keeps the count at five or fewer.
                TrackableEventHandlerAbstract obj = _loadedResList[0];
                obj.ClearRes();
                _loadedResList.RemoveAt(0);
                // obj was captured before RemoveAt, so its name can still be logged.
                Log("移除 {0} 的已加载的资源，节省内存", obj.name);

                //清除资源后，卡顿很大的时间均花在了无用Resources.LoadAll上，手动触发一下，减少卡顿延迟
                AssetCache.ClearUnusedCaches();
            }
        }

        private void OnARInitCallback(object sender, ITaskResult result, object userData)
        {
            // Any nonzero ErrorCode counts as failure.
            if (result.ErrorCode != 0)
            {
                LogError("AR启动失败:" + result.Msg);
                // Stopping and nulling here makes OnUpdate and UnInit skip the failed component.
                _ar.Stop();
                _ar = null;
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("AR摄像头启动失败，返回主界面", 5);
                GameUtils.ExitGame();
            }
            else
            {
                Log("AR启动成功");
                Singleton<NGUIManager>.Instance.Push<CardScanUI>("Prefabs/UI/Card/CardScanUI");
                // Set together with the Push so the Pop in UnInit stays paired with it.
                _scanUIPushed = true;
                TimeRestrictionModule.Instance.OnEnterEntertainment();
                // Tracking events are only listened to once AR has started successfully.
                this.SubscribeEvents();

                Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.Click);
                Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.TakePhoto);

                // Only this success path reports loading finished.
                LoadFinish();
            }
        }
        #region 事件处理

        private void SubscribeEvents()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_FOUND, OnTrackingFound);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_LOST, OnTrackingLost);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_RES_READY, OnTrackingResReady);
        }

        private void UnsubscribeEvents()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_FOUND, OnTrackingFound);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_LOST, OnTrackingLost);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>(EventKeys.EVT_TRACKING_RES_READY, OnTrackingResReady);
        }

        private void OnTrackingFound(TrackableEventHandlerAbstract sender)
        {
        }
        
        private void OnTrackingLost(TrackableEventHandlerAbstract sender)
        {

        }

        private void OnTrackingResReady(TrackableEventHandlerAbstract sender)
        {
            // Every resource-ready event goes through the five-handler bookkeeping in
            // OnResFileLoad.
            this.OnResFileLoad(sender);
        }

        #endregion
    }
}
