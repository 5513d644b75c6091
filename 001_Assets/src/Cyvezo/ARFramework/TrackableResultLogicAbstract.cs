/*
 * Base for behaviours on a TrackableResultObject that react to its lifecycle. The owner calls the
 * internal methods from its Init, SetResource, found, lost and clear paths. Each of those first
 * runs Init, so OnInit happens once, triggered by whichever comes first: Awake or an owner call.
 * OnInit can therefore run before the owner is assigned. Helpers look up nodes inside the loaded
 * content.
 */
using Cyvezo.Common;
using UnityEngine;
namespace Cyvezo.ARFramework
{
    [RequireComponent(typeof(TrackableResultObject))]
    public abstract class TrackableResultLogicAbstract : Cyvezo.Common.MonoAbstract
    {
        private TrackableResultObject m_resultObject;
        /// <summary>
        /// Guards OnInit so it runs once for the life of the component.
        /// </summary>
        private bool m_inited = false;

        protected TrackableResultLogicAbstract() { }

        protected UnityEngine.GameObject ResGo
        {
            get
            {
                return m_resultObject.ResGo;
            }
        }

        protected UnityEngine.Transform Center
        {
            get
            {
                return m_resultObject.Center;
            }
        }

        protected TrackableResultObject ResultObject
        {
            get
            {
                return m_resultObject;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            Init();
        }

        #region 内部接口
        /// <summary>
        /// Called from TrackableResultObject.Init. Sets the owner that ResGo, Center and
        /// ResultObject read; before this call they would dereference null.
        /// </summary>
        internal void InternalOnInit(TrackableResultObject owner)
        {
            m_resultObject = owner;
            Init();
        }

        internal void InternalOnTrackingFound()
        {
            Init();
            OnTrackingFound();
        }

        internal void InternalOnTrackingLost()
        {
            Init();
            OnTrackingLost();
        }

        internal void InternalOnResLoaded()
        {
            Init();
            OnResLoaded();
        }

        internal void InternalOnClearRes()
        {
            Init();
            OnClearRes();
        }
        #endregion
        protected void Init()
        {
            if (m_inited) return;
            m_inited = true;
            OnInit();
        }
        #region 子类继承
        protected virtual void OnInit() { }
        protected virtual void OnTrackingLost() { }
        protected virtual void OnTrackingFound() { }
        protected virtual void OnResLoaded() { }
        protected virtual void OnClearRes() { }
        #endregion
        #region 通用方法
        /// <summary>
        /// 从res根节点遍历查找组件
        /// </summary>
        protected T SearchNode<T>(string nodeName) where T : Component
        {
            // ResGo is null before the owner's SetResource and after its OnClearRes, so lookups
            // made then log an error and return null.
            GameObject res = ResGo;
            if (res == null)
            {
                LogError("资源节点为null，无法进行go'{0}'的查找", nodeName);
                return null;
            }
            Transform tran = res.transform.FindRecursively(nodeName);
            if (tran == null)
            {
                LogError("未在资源节点'{0}'下找到名为{1}的Go", res.name, nodeName);
                return null;
            }
            T comp = tran.GetComponent<T>();
            if (comp == null) LogError("在资源节点'{0}'下找到名为'{1}'的节点，但是其不含有预料的组件'{2}'", res.name, nodeName, typeof(T).ToString());
            return comp;
        }
        /// <summary>
        /// Unlike the generic overload, a missing node returns null without logging.
        /// </summary>
        protected Transform SearchNode(string nodeName)
        {
            GameObject res = ResGo;
            if (res == null)
            {
                LogError("资源节点为null，无法进行go'{0}'的查找", nodeName);
                return null;
            }
            return res.transform.FindRecursively(nodeName);
        }
        #endregion
    }
}
