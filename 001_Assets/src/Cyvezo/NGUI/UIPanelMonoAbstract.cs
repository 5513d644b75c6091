/*
 * Base for NGUI panel windows. On awake it reparents itself under the 2D or 3D UI root according
 * to m_3d and caches its UIPanel. It maps ZOrder onto panel depth and raises OnOpened or OnClosed
 * when UIView.Show changes visibility. The static Create overloads load a prefab from Resources by
 * name, instantiate it, find or add the requested panel component and call OnInit, then
 * OnInitWithParam when a parameter is passed. They return null if the prefab is not found.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    [RequireComponent(typeof(UIPanel))]
    public abstract class UIPanelMonoAbstract : UIView
    {
        public bool m_3d = false;

        public UIWindowData WinData = new UIWindowData();

        private UIPanel m_panel;


        public delegate void PanelDelegate(UIPanelMonoAbstract panel);

        /// <summary>
        /// Backing delegate for OnClosed; the public accessors are synchronized, which locks on the
        /// instance while subscribers are added or removed.
        /// </summary>
        private event PanelDelegate OnClosedDelegate;
        public event PanelDelegate OnClosed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnClosedDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnClosedDelegate -= value;
            }
        }

        private event PanelDelegate OnOpenedDelegate;
        public event PanelDelegate OnOpened
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnOpenedDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnOpenedDelegate -= value;
            }
        }

        public override int ZOrder
        {
            get
            {
                return m_panel.depth;
            }
            // Adjusts the whole hierarchy by the difference so relative depths are kept; for
            // example, depth 10 set to 15 shifts everything by +5.
            set
            {
                int currentDepth = m_panel.depth;
                if (currentDepth != value)
                {
                    int deltaZ = value - currentDepth;
                    NGUITools.AdjustDepth(gameObject, deltaZ);
                }
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            // Runs after base.onAwake, so UIView has already set the active state before the panel
            // is reparented.
            if (m_3d)
            {
                NGUIManager.SetParentTo3DRoot(gameObject);
            }
            else
            {
                NGUIManager.SetParentTo2DRoot(gameObject);
            }

            m_panel = gameObject.GetComponent<UIPanel>();
            if (m_panel == null)
            {
                Debug.Log(string.Format("panel named {0} missing UIPanel component", gameObject.name));
            }
        }

        protected override void onDestroy()
        {
            // Drops all subscribers before the base teardown runs.
            OnClosedDelegate = null;
            OnOpenedDelegate = null;
            m_panel = null;
            base.onDestroy();
        }

        public UIPanel Panel
        {
            get
            {
                // Lazy fallback for when Awake has not cached a UIPanel.
                if (m_panel == null)
                {
                    m_panel = GetComponent<UIPanel>();
                    if (m_panel == null)
                    {
                        LogError("需要组件UIPanel但没有");
                    }
                }
                return m_panel;
            }
        }


        protected virtual void OnInit()
        {
            if (WinData == null)
            {
                WinData = new UIWindowData();
            }
        }


        protected virtual void OnInitWithParam(object param)
        {

        }


        public virtual void ResetWindow()
        {

        }

        protected override void OnShow(bool show)
        {
            base.OnShow(show);
            // UIView.Show calls this only when visibility actually changes, so each open or close
            // is reported once per transition.
            if (show)
            {
                if (OnOpenedDelegate != null)
                {
                    OnOpenedDelegate(this);
                }
            }
            else
            {
                if (OnClosedDelegate != null)
                {
                    OnClosedDelegate(this);
                }
            }
        }

        public static UIPanelMonoAbstract Create(string name, System.Type type)
        {
            // IsSubclassOf rejects UIPanelMonoAbstract itself as well as unrelated types.
            if (!type.IsSubclassOf(typeof(UIPanelMonoAbstract)))
            {
                Debug.LogErrorFormat("UIPanelMonoAbstract.Create() - param 'type' must be subclass of UIPanelMonoAbstract! now its value = {0}", type.ToString());
                return null;
            }

            var prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                return null;
            }

            var panelGo = GameObject.Instantiate(prefab) as GameObject;
            // Reuses a matching component already on the prefab instance and adds one only when it
            // is missing.
            var panel = panelGo.GetComponent(type) as UIPanelMonoAbstract;
            if (panel == null)
            {
                panel = panelGo.AddComponent(type) as UIPanelMonoAbstract;
            }
            // OnInit runs after Instantiate; the param overloads call OnInitWithParam only after
            // this OnInit.
            panel.OnInit();
            return panel;
        }

        public static UIPanelMonoAbstract Create(string name, System.Type type, object param)
        {
            var panel = Create(name, type);
            if (panel != null)
            {
                panel.OnInitWithParam(param);
            }
            return panel;
        }

        /// <summary>
        /// Same steps as the Type overload, with the generic constraint standing in for the
        /// subclass check.
        /// </summary>
        public static T Create<T>(string name) where T : UIPanelMonoAbstract
        {
            var prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                return null;
            }


            var panelGo = GameObject.Instantiate(prefab) as GameObject;
            var panel = panelGo.GetComponent<T>();
            if (panel == null)
            {
                panel = panelGo.AddComponent<T>();
            }
            panel.OnInit();
            return panel;
        }

        public static T Create<T>(string name, object param) where T : UIPanelMonoAbstract
        {
            var panel = Create<T>(name);
            if (panel != null)
            {
                panel.OnInitWithParam(param);
            }
            return panel;
        }
    }
}
