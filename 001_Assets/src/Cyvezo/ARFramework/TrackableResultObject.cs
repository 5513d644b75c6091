/*
 * Holds the content of one tracked target and passes lifecycle calls on to its logic components
 * and event subscribers. TrackableEventHandlerAbstract calls Init once, then SetResource when
 * content is loaded. OnTrackingFound and OnTrackingLost follow as the target comes and goes, and
 * OnClearRes when content is released. Found, lost and SetResource each run the overridable hook,
 * then every TrackableResultLogicAbstract collected by Init, then the C# event. OnClearRes
 * notifies the logic components first, runs its hook last and raises no event. Serialized
 * camera-orbit start values and limits are exposed through ITouchControlParam, and an editor
 * helper copies them from a child camera.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyvezo.Common;
using UnityEngine;

namespace Cyvezo.ARFramework
{
    public abstract class TrackableResultObject : Cyvezo.Common.MonoAbstract, ITouchControlParam, ITrackableResultObject, IEditorTrackableResultObject
    {
        /// <summary>
        /// Filled by SetFromChildCamera with the negated Y euler angle of the reference camera's
        /// parent.
        /// </summary>
        [SerializeField]
        float m_startRotationX = 0; //水平方向为X
        #region 事件相关
        public event Action OnResLoaded;
        public event Action OnTrackingFound;
        public event Action OnTrackingLost;
        void ITrackableResultObject.OnTrackingFound()
        {
            _OnTrackingFound();
            if (this._logicList != null)
            {
                for (int i = 0; i < this._logicList.Length; i++)
                {
                    var logic = this._logicList[i];
                    if (logic != null) logic.InternalOnTrackingFound();
                }
            }
            if (OnTrackingFound != null)
            {
                OnTrackingFound();
            }
        }

        void ITrackableResultObject.OnTrackingLost()
        {
            _OnTrackingLost();
            if (this._logicList != null)
            {
                for (int i = 0; i < this._logicList.Length; i++)
                {
                    var logic = this._logicList[i];
                    if (logic != null) logic.InternalOnTrackingLost();
                }
            }
            if (OnTrackingLost != null)
            {
                OnTrackingLost();
            }
        }

        void ITrackableResultObject.OnClearRes()
        {
            this.m_modelCenter = null;
            // The colliders belong to the content being released. SetResource replaces this list
            // only when it finds a model root; otherwise the emptied list stays.
            if (this.m_touchControlColliders != null) m_touchControlColliders.Clear();

            if (this._logicList != null)
            {
                for (int i = 0; i < this._logicList.Length; i++)
                {
                    var logic = this._logicList[i];
                    if (logic != null) logic.InternalOnClearRes();
                }
            }

            // Cleared after the logic components run, so they can still read ResGo in their
            // OnClearRes. This method does not destroy the content object.
            m_res = null;
            _OnClearRes();
        }

        void ITrackableResultObject.SetResource(GameObject res)
        {
            // Precondition: res must be non-null. Its transform goes to SetParentAndAlign with
            // this object's transform.
            m_res = res;
            Transform mr = m_res.transform;
            mr.SetParentAndAlign(this.Trans);
            // Touch colliders are collected only under a node named _ModelRoot_. Without one,
            // Center stays null and the collider list is left as it was.
            m_modelCenter = mr.FindRecursively("_ModelRoot_");
            if (m_modelCenter != null)
            {
                m_touchControlColliders = new List<Collider>();
                Collider[] colliders = m_modelCenter.GetComponentsInChildren<Collider>(true);
                foreach (var collider in colliders)
                {
                    // A collider on the model root itself always counts; deeper ones count only
                    // when tagged _AR_TouchCollider. The search includes the root and inactive
                    // objects.
                    if (collider.transform == m_modelCenter)
                    {
                        m_touchControlColliders.Add(collider);
                    }
                    else if (collider.CompareTag("_AR_TouchCollider"))
                    {
                        m_touchControlColliders.Add(collider);
                    }
                }
            }

            // Activated here because the handler hides its serialized content in onAwake.
            m_res.SetActive(true);
            _ResLoaded();

            if (this._logicList != null)
            {
                for (int i = 0; i < this._logicList.Length; i++)
                {
                    var logic = this._logicList[i];
                    if (logic != null) logic.InternalOnResLoaded();
                }
            }

            if (OnResLoaded != null)
            {
                OnResLoaded();
            }
        }

        Transform ITrackableResultObject.Trans
        {
            get
            {
                return this.Trans;
            }
        }
        #endregion

        #region 只读属性
        float ITouchControlParam.Start_RotationY
        {
            get
            {
                return m_startRotationY;
            }
        }

        float ITouchControlParam.Start_RotationX
        {
            get
            {
                return m_startRotationX;
            }
        }

        float ITouchControlParam.Start_Cam_Distance
        {
            get
            {
                return m_startCamDistance;
            }
        }

        float ITouchControlParam.MinScale
        {
            get
            {
                return m_minScale;
            }
        }

        float ITouchControlParam.MaxScale
        {
            get
            {
                return m_maxScale;
            }
        }

        float ITouchControlParam.RotationY_Lowerlimit
        {
            get
            {
                return m_rotationY_LowerLimit;
            }
        }

        float ITouchControlParam.RotationY_Upperlimit
        {
            get
            {
                return m_rotationY_UpperLimit;
            }
        }

        Vector3 ITouchControlParam.CameraRootPosition
        {
            get
            {
                return m_cameraRootPos;
            }
        }
        #endregion
        enum R_Status { Binding, Free };

        /// <summary>
        /// Start values and limits returned through ITouchControlParam; what they control depends
        /// on the consumer of that interface.
        /// </summary>
        [Header("脱离模式参数")]
        [SerializeField]
        private Vector3 m_cameraRootPos = Vector3.zero;

        [SerializeField]
        private float m_rotationY_LowerLimit = 10;

        [SerializeField]
        private float m_rotationY_UpperLimit = 60;

        [SerializeField]
        private float m_minScale = 0.5f;

        [SerializeField]
        private float m_maxScale = 2;

        [SerializeField]
        private float m_startCamDistance = 40;

        [SerializeField]
        private float m_startRotationY = 40;

        private UnityEngine.GameObject m_res;
        private UnityEngine.Transform m_modelCenter;
        private List<Collider> m_touchControlColliders;
        /// <summary>
        /// Set by Init and exposed to subclasses as TEH.
        /// </summary>
        private TrackableEventHandlerAbstract m_teh;
        /// <summary>
        /// Filled once by Init, so logic components added later get no lifecycle calls.
        /// </summary>
        protected TrackableResultLogicAbstract[] _logicList;

        protected TrackableResultObject() { }

        /// <summary>
        /// Uses the first camera found under this object, inactive ones included. The absolute
        /// world Z of that camera becomes the start distance, and its parent's euler angles give
        /// the rotations. For example, a parent at euler (30, 45, 0) yields start Y rotation 30 and
        /// start X rotation -45.
        /// </summary>
        void IEditorTrackableResultObject.SetFromChildCamera()
        {
            var cams = transform.GetComponentsInChildren<Camera>(true);
            if (cams == null || cams.Length == 0)
            {
                UnityEngine.Debug.LogError("未发现参考摄像机");
                return;
            }
            var c1 = cams[0];
            m_startCamDistance = Mathf.Abs(c1.transform.position.z);
            Transform camRoot = c1.transform.parent;
            m_startRotationX = -camRoot.eulerAngles.y;
            m_startRotationY = camRoot.eulerAngles.x;
            m_cameraRootPos = camRoot.position;
        }

        /// <summary>
        /// Events are cleared before the clear path runs, so logic components still get OnClearRes
        /// but no subscriber is called.
        /// </summary>
        protected override void onDestroy()
        {
            this.OnResLoaded = null;
            this.OnTrackingFound = null;
            this.OnTrackingLost = null;
            ((ITrackableResultObject)this).OnClearRes();
            base.onDestroy();
        }

        public void Init(TrackableEventHandlerAbstract teh)
        {
            m_teh = teh;
            // GetComponentsInChildren includes this object itself and inactive children.
            _logicList = this.GetComponentsInChildren<TrackableResultLogicAbstract>(true);
            if (this._logicList != null)
            {
                for (int i = 0; i < this._logicList.Length; i++)
                {
                    var logic = this._logicList[i];
                    if (logic != null) logic.InternalOnInit(this);
                }
            }
        }

        #region 只读属性
        /// <summary>
        /// 允许替换的拥有该控制器的父对象
        /// </summary>
        protected TrackableEventHandlerAbstract TEH { get { return m_teh; } }

        /// <summary>
        /// 资源挂载点(相当于图片),目前未该对象的父对象
        /// </summary>
        public UnityEngine.GameObject ResGo { get { return m_res; } }

        public bool IsResReady { get { return m_res != null; } }

        public UnityEngine.Transform Center { get { return this.m_modelCenter; } }

        public List<Collider> TouchControlColliders { get { return this.m_touchControlColliders; } }
        #endregion
        #region 子类API
        protected virtual void _OnTrackingFound()
        {
            // Activates itself when found; the lost hook below deactivates it, which also hides
            // the content parented under it.
            if (!gameObject.activeSelf) gameObject.SetActive(true);
        }

        protected virtual void _OnTrackingLost()
        {
            gameObject.SetActive(false);
        }
        protected virtual void _OnClearRes()
        {

        }
        protected virtual void _ResLoaded()
        {

        }
        #endregion
        #region 通用方法
        /// <summary>
        /// 从res根节点遍历查找组件
        /// </summary>
        protected T SearchNode<T>(string nodeName) where T : Component
        {
            // Precondition: content must be loaded, since m_res is used without a null check.
            Transform tran = m_res.transform.FindRecursively(nodeName);
            if (tran == null)
            {
                LogError("未在资源节点'{0}'下找到名为{1}的Go", m_res.name, nodeName);
                return null;
            }
            T comp = tran.GetComponent<T>();
            if (comp == null) LogError("在资源节点'{0}'下找到名为'{1}'的节点，但是其不含有预料的组件'{2}'", m_res.name, nodeName, typeof(T).ToString());
            return comp;
        }
        protected Transform SearchNode(string nodeName)
        {
            return m_res.transform.FindRecursively(nodeName);
        }
        #endregion
    }
}
