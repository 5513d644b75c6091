/*
 * Runs the sticker AR game session. Init takes a product code, loads the product's dependency
 * file, then creates and starts a StickerAR on the product's ardb.bytes, and OnUpdate pumps it
 * each frame while it exists. On a zero AR error code, the init callback subscribes to tracking
 * events, pushes the sticker scan UI, enters the time-restricted entertainment state, loads click
 * and photo sounds and calls LoadFinish. An empty code, a dependency file exception or a nonzero
 * AR error shows an alert and exits. Resource-ready events go to OnResFileLoad, which keeps at
 * most five handlers' resources loaded, and UnInit undoes startup, using _ar and _entered to skip
 * steps never reached.
 */
using System.IO;
using Assets.Scripts.Common.EventBus;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.Sticker.UI;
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

namespace Assets.Scripts.Logicals.Games.Sticker
{
    public class StickerGame : Game, IARGame
    {
        /// <summary>
        /// Handlers with loaded resources in load order; index 0 is the next one to be cleared.
        /// </summary>
        private System.Collections.Generic.List<TrackableEventHandlerAbstract> m_loadedResList = new System.Collections.Generic.List<TrackableEventHandlerAbstract>();

         private Product _product;
        private string _depFilePath;
        private StickerAR _ar;
        /// <summary>
        /// True only from a successful AR start until UnInit; it guards the UI Pop and leaving the
        /// entertainment state.
        /// </summary>
        private bool _entered;

        /// <summary>
        /// 名称，应与目录名一致
        /// </summary>
        public override string Name
        {
            get { return "sticker"; }
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        /// <param name="param"></param>
        public override void Init(object param)
        {
            // A missing or non-string parameter ends startup before any resource is touched.
            string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                LogError("参数无效，必须提供productcode作为启动参数");
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败:启动参数错误", 5);
                GameUtils.ExitGame();
                return;
            }

            _product = ProductManager.Instance.GetProduct(productCode);
            // Kept so UnInit unloads exactly this dependency file.
            _depFilePath = _product.GetAbsolutePath("dep.all");
            try
            {
                AssetLoader2.Instance.LoadDepFile(_depFilePath);
            }
            catch (System.Exception ex)
            {
                LogError("加载dep.all失败,ex={0}", ex.ToString());
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败:资源依赖文件读取失败", 5);
                GameUtils.ExitGame();
                return;
            }

            string databasePath = Path.Combine(_product.ResRootDir, "ardb.bytes");
            _ar = new StickerAR(databasePath);
            // Subscribed before Start so the result reaches OnARInitCallback, which completes
            // startup.
            _ar.OnARInitCallback += this.OnARInitCallback;
            _ar.Start();

        }

        /// <summary>
        /// 退出游戏，应在这里释放一切资源
        /// </summary>
        public override void UnInit()
        {
            // Listeners are removed first so no tracking event reaches the game while it is being
            // torn down.
            UnsubscribeEvents();

            AssetLoader2.Instance.UnloadDepFile(_depFilePath);
            _product = null;
            if (_ar != null)
            {
                _ar.Stop();
                _ar = null;
            }
            if (_entered)
            {
                // Cleared before Pop, so a repeated UnInit does not pop or leave the entertainment
                // state again.
                _entered = false;
                NGUIManager.Instance.Pop();
                TimeRestrictionModule.Instance.OnLeaveEntertainment();
            }
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto);
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.Click);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // _ar is null before Init, after an AR failure and after UnInit, so Update is skipped
            // in those states.
            if (_ar != null)
            _ar.Update();
        }


        /// <summary>
        /// AR组件接口
        /// </summary>
        public IARComponent AR
        {
            get
            {
                return _ar;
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
                Singleton<AlertModule>.Instance.Show("AR系统启动失败，返回主界面", 5);
                GameUtils.ExitGame();
            }
            else
            {
                Log("AR启动成功");
                SubscribeEvents();

                Singleton<NGUIManager>.Instance.Push<StickerScanUIPanel>("Prefabs/UI/Sticker/StickerScanUI");
                TimeRestrictionModule.Instance.OnEnterEntertainment();
                // Set right after entering, so the exit in UnInit stays paired with this enter.
                _entered = true;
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
            // Every resource-ready event updates the five-handler list.
            this.OnResFileLoad(sender);
        }
        #endregion

        /// <summary>
        /// 当资源加载完毕后应该调用这个函数
        /// </summary>
        /// <param name="handler"></param>
        public void OnResFileLoad(TrackableEventHandlerAbstract handler)
        {
            // A handler already present keeps its place, so reloading it does not postpone its
            // eviction.
            if (!m_loadedResList.Contains(handler))
            {
                m_loadedResList.Add(handler);
            }

            //Note:只保留5个，超出时移除最早加载的
            if (m_loadedResList.Count > 5)
            {
                // Reached when a sixth distinct handler arrives: the oldest, at index 0, has its
                // resources cleared and is removed, bringing the count back to five. Each call
                // adds at most one handler, so one removal is enough.
                TrackableEventHandlerAbstract obj = m_loadedResList[0];
                obj.ClearRes();
                m_loadedResList.RemoveAt(0);
                Log("移除 {0} 的已加载的资源，节省内存", obj.name);

                //清除资源后，卡顿很大的时间均花在了无用Resources.LoadAll上，手动触发一下，减少卡顿延迟
                AssetCache.ClearUnusedCaches();
            }
        }
    }
}
