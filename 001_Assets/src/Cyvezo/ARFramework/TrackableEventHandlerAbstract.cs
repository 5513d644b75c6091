/*
 * Tracks whether one target is found or lost, and loads the content shown for it only when needed.
 * Subclasses report detection through DoTrackingFound and DoTrackingLost. They supply content
 * through _LoadRes, which must end in FinishLoadRes or LoadResFail. Meanwhile the class records
 * whether the content is empty, loading or loaded, and forwards each change to the
 * TrackableResultObject child picked in onAwake. A state change raises OnStateWillChange first,
 * then OnStateChanged and a matching global dispatcher event. The editor interface lets a test
 * force found or lost without a tracker.
 */
using UnityEngine;

namespace Cyvezo.ARFramework
{
    public abstract class TrackableEventHandlerAbstract : Cyvezo.Common.MonoAbstract, IEditorTEH
    {
        public delegate void OnStateChangeHandler(TrackableEventHandlerAbstract sender, Status status);
        public delegate void OnWillStateChangeHandler(TrackableEventHandlerAbstract sender, bool found);

        /// <summary>
        /// Starts true, so the first DoTrackingLost call runs in full instead of returning early,
        /// and a DoTrackingFound call made before any lost call is ignored.
        /// </summary>
        private bool m_trackingFound = true;
        [SerializeField]
        protected UnityEngine.GameObject m_resGo;
        private ResStatus m_resStatus = ResStatus.Empty;

        /// <summary>
        /// Stays null when no child has a TrackableResultObject; DoTrackingLost is the only caller
        /// that checks it for null.
        /// </summary>
        private TrackableResultObject m_resultController;

        public enum Status
        {
            NotFound,
            FoundAndLoadingRes,
            FoundAndResReady
        }
        enum ResStatus
        {
            Empty, Loading, Loaded
        }

        protected TrackableEventHandlerAbstract() { }
        public event TrackableEventHandlerAbstract.OnStateChangeHandler OnStateChanged;
        public event TrackableEventHandlerAbstract.OnWillStateChangeHandler OnStateWillChange;

        ///------------------- Begin 编辑器辅助接口 ---------------------------//
        private bool m_jumpResultObjectLost = false;
        private bool _inEditorTestMode = false;

        protected bool InEditorTestMode { get { return _inEditorTestMode; } }

        /// <summary>
        /// Switches to test mode, turns on debug output and forces the lost state; since
        /// m_trackingFound starts true, this first lost call runs fully.
        /// </summary>
        void IEditorTEH.InitState()
        {
            _inEditorTestMode = true;
            debug = true;
            DoTrackingLost();
        }

        void IEditorTEH.SetFound()
        {
            DoTrackingFound();
        }

        void IEditorTEH.SetLost()
        {
            DoTrackingLost();
        }
        ///------------------- End 编辑器辅助接口 ---------------------------//
        protected override void onAwake()
        {
            base.onAwake();
            if (m_resGo != null)
            {
                m_resGo.SetActive(false);
            }

            // Inactive children are included, so a result object under a disabled node is still
            // found and initialized.
            TrackableResultObject[] childControllers = this.GetComponentsInChildren<TrackableResultObject>(true);
            if (childControllers == null || childControllers.Length == 0)
            {
                LogError("没找到必要的TrackableResultObject对象");
                return;
            }
            else if (childControllers.Length > 1)
            {
                LogWarning("发现TrackableResultObject有多个，当前系统下只支持一个");
            }
            // Init hands this handler to the result object, which in turn initializes every logic
            // component beneath it.
            m_resultController = childControllers[0];
            m_resultController.Init(this);
        }

        protected override void onEnable()
        {
            base.onEnable();
        }

        protected override void onDisable()
        {
            base.onDisable();
        }

        protected override void onDestroy()
        {
            // Dropping subscribers here means no listener is called after destruction and the
            // delegates no longer reference them.
            OnStateChanged = null;
            OnStateWillChange = null;
            base.onDestroy();
        }

        public bool IsResReady
        {
            get { return m_resStatus == ResStatus.Loaded; }
        }

        public bool IsTrackingFound
        {
            get { return m_trackingFound; }
        }

        public TrackableResultObject ResultObject
        {
            get { return m_resultController; }
        }

        protected ITrackableResultObject _ResultObject
        {
            get { return m_resultController; }
        }
        #region 公共方法
        /// <summary>
        /// The subclass and result object release their references before the content root is
        /// destroyed. The status returns to Empty so the next found state loads again. No state
        /// event fires here.
        /// </summary>
        public void ClearRes()
        {
            _OnClearRes();
            _ResultObject.OnClearRes();
            m_resStatus = ResStatus.Empty;
            if (m_resGo != null)
            {
                GameObject.Destroy(m_resGo);
                m_resGo = null;
            }
        }
        #endregion
        #region 子类API
        protected abstract void _OnTrackingFound();
        protected abstract void _OnTrackingLost();
        protected abstract void _LoadRes();
        protected abstract void _OnClearRes();
        #endregion
        #region 状态触发

        /// <summary>
        /// Sets a one-shot flag: the next DoTrackingLost skips telling the result object that
        /// tracking was lost, then clears the flag.
        /// </summary>
        public void JumpResultObjectLostEvent()
        {
            m_jumpResultObjectLost = true;
        }

        /// <summary>
        /// Ignored when already found, and also while an ARManager exists whose SDK reports
        /// tracking inactive; without an ARManager that check is skipped. Listeners always see
        /// FoundAndLoadingRes first, even when content is already loaded, in which case
        /// FoundAndResReady follows at once.
        /// </summary>
        protected void DoTrackingFound()
        {
            if (m_trackingFound) return;
            if (ARManager.HasInstance && ARManager.Instance.Sdk != null)
            {
                if (!ARManager.Instance.Sdk.IsTrackActive())
                {
                    return;
                }
            }

            Log("Tracking Found");
            FireWillEvent(true);
            //先决定资源
            m_trackingFound = true;
            FireEvent(Status.FoundAndLoadingRes);

            // Empty starts a load. Loading waits for FinishLoadRes to fire the ready state. Loaded
            // shows the result immediately.
            switch (m_resStatus)
            {
                case ResStatus.Empty:
                    LoadRes();
                    break;
                case ResStatus.Loading: break;
                case ResStatus.Loaded:
                    _ResultObject.OnTrackingFound();
                    FireEvent(Status.FoundAndResReady);
                    break;
            }
            // The subclass hook runs last, after listeners and the result object have been told.
            _OnTrackingFound();
        }

        /// <summary>
        /// Mirror of DoTrackingFound without the SDK check. The result object hears about the loss
        /// before FireEvent(NotFound), unless JumpResultObjectLostEvent was called.
        /// </summary>
        protected void DoTrackingLost()
        {
            if (!m_trackingFound) return;
            Log("Tracking Lost");
            FireWillEvent(false);

            m_trackingFound = false;
            switch (m_resStatus)
            {
                case ResStatus.Empty: break;
                case ResStatus.Loading: break;
                case ResStatus.Loaded: break;
            }
            if (!m_jumpResultObjectLost)
            {
                if (m_resultController != null)
                    _ResultObject.OnTrackingLost();
            }
            // Cleared on every lost call, so the skip covers one transition only.
            m_jumpResultObjectLost = false;
            FireEvent(Status.NotFound);
            _OnTrackingLost();
        }
        #endregion

        /// <summary>
        /// Local subscribers run before the global dispatcher event, and both receive the same
        /// status.
        /// </summary>
        private void FireEvent(Status status)
        {
            if (OnStateChanged != null)
                OnStateChanged(this, status);
            switch (status)
            {
                case Status.NotFound: Cyvezo.Common.EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", this); break;
                case Status.FoundAndLoadingRes: Cyvezo.Common.EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", this); break;
                case Status.FoundAndResReady: Cyvezo.Common.EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", this); break;
            }
        }

        private void FireWillEvent(bool found)
        {
            if (OnStateWillChange != null)
                OnStateWillChange(this, found);
        }

        /// <summary>
        /// Loading is set before _LoadRes, so a found call during an asynchronous load neither
        /// restarts it nor fires the ready state early.
        /// </summary>
        private void LoadRes()
        {
            m_resStatus = ResStatus.Loading;
            _LoadRes();
        }

        /// <summary>
        /// Completion path for _LoadRes. The result object takes the content and activates it, then
        /// is told the current tracking state, so content that arrives after the target was lost
        /// goes straight to the lost state. FoundAndResReady fires only while still found.
        /// </summary>
        protected void FinishLoadRes(GameObject resGo)
        {
            m_resGo = resGo;
            _ResultObject.SetResource(m_resGo);
            m_resStatus = ResStatus.Loaded;
            Log("资源加载完成");
            if (m_trackingFound)
            {
                _ResultObject.OnTrackingFound();
                FireEvent(Status.FoundAndResReady);
            }
            else
            {
                _ResultObject.OnTrackingLost();
            }
            _OnResLoaded();
        }

        /// <summary>
        /// Returning to Empty lets the next DoTrackingFound start a fresh load. No state event
        /// fires, so listeners remain at FoundAndLoadingRes until then.
        /// </summary>
        protected void LoadResFail()
        {
            m_resStatus = ResStatus.Empty;
            _OnResLoadFail();
        }

        protected virtual void _OnResLoaded() { }

        protected virtual void _OnResLoadFail() { }
    }
}
