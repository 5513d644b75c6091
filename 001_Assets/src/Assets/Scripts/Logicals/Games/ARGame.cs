/*
 * Abstract base for AR games. Init gets an AR component from the subclass factory, subscribes to
 * its init callback and starts it. On failure, the callback stops and drops the component, shows
 * an alert and exits the game. On success, it subscribes to tracking events, calls OnARInitSuccess
 * and then LoadFinish. OnUpdate drives the component each frame. Resource-ready events go to
 * OnResFileLoad, which keeps loaded handlers oldest-first and evicts the oldest once the count
 * passes MaxInstantiationCountInScene.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.UI;
using SolroRel.Core;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.Common.Platform;
using Cyvezo.NGUI;
using System.Collections.Generic;

namespace Assets.Scripts.Logicals.Games
{
    public abstract class ARGame : Game, IARGame
    {
        /// <summary>
        /// Null before Init, after UnInit and after a failed start. OnUpdate and UnInit check for
        /// null before using it.
        /// </summary>
        private ARComponent _ar;
        protected abstract ARComponent CreateARComponent();
        protected abstract void OnARInitSuccess();

        public ARGame()
        {

        }

        public override void Init(object param)
        {
            _ar = CreateARComponent();
            // Subscribes before Start so that a callback raised inside Start is still received.
            _ar.OnARInitCallback += OnARInitCallback;
            _ar.Start();
        }

        public override void UnInit()
        {
            // Tracking listeners are removed before the AR component is stopped.
            UnsubscribeEvents();

            if (_ar != null)
            {
                _ar.Stop();
                _ar = null;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (_ar != null)
            {
                _ar.Update();
            }
        }

        public IARComponent AR
        {
            get
            {
                return _ar;
            }
        }

        /// <summary>
        /// Handlers in first-load order. Index 0 is the oldest and is evicted first.
        /// </summary>
        private List<TrackableEventHandlerAbstract> _loadedResList = new List<TrackableEventHandlerAbstract>();

        /// <summary>
        /// 场景中最大实例化数量,防止内存不足.
        /// ex. 现在最大是5,则允许当前场景中最多实例化5个物体(不包括初始化).
        /// </summary>
        public virtual int MaxInstantiationCountInScene
        {
            // Subclasses may override this. With 5, a sixth distinct handler's resources push out
            // the oldest handler's resources.
            get { return 5; }
        }

        private void SubscribeEvents()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResReady);
        }

        private void UnsubscribeEvents()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResReady);
        }

        private void OnARInitCallback(object sender, ITaskResult result, object userData)
        {
            if (result.ErrorCode != 0)
            {
                LogError("AR启动失败:" + result.Msg);
                // Nulling _ar also stops OnUpdate from driving the component.
                _ar.Stop();
                _ar = null;

                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
                Singleton<AlertModule>.Instance.Show("AR摄像头启动失败，返回主界面", 5f);

                GameUtils.ExitGame();

                return;
            }

            Log("AR启动成功");

            // Tracking events are subscribed only after a successful start, so no resource-ready
            // handling happens before AR is up.
            SubscribeEvents();

            OnARInitSuccess();

            LoadFinish();
        }

        private void OnTrackingFound(TrackableEventHandlerAbstract sender)
        {
        }

        private void OnTrackingLost(TrackableEventHandlerAbstract sender)
        {
        }

        private void OnTrackingResReady(TrackableEventHandlerAbstract sender)
        {
            OnResFileLoad(sender);
        }

        /// <summary>
        /// 当一个场景资源加载好后，游戏中实际行为处理
        /// </summary>
        /// <param name="handler"></param>
        public void OnResFileLoad(TrackableEventHandlerAbstract handler)
        {
            // A handler that is already listed is not added again, so repeated ready events count
            // once and keep its original position.
            if (!_loadedResList.Contains(handler))
            {
                _loadedResList.Add(handler);
            }

            // At most one eviction per call, and each call adds at most one handler. With a max of
            // 5 and a sixth handler, the count is 6 > 5: the first handler's resources are
            // cleared, the count drops back to 5, and unused asset caches are cleared.
            if (_loadedResList.Count > MaxInstantiationCountInScene)
            {
                TrackableEventHandlerAbstract teh = _loadedResList[0];
                teh.ClearRes();
                _loadedResList.RemoveAt(0);
                Log("移除 {0} 的已加载的资源，节省内存", teh.name);
                global::Common.Assets.AssetCache.ClearUnusedCaches();
            }
        }
    }
}
