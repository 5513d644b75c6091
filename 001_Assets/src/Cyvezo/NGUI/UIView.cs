/*
 * Base for NGUI views that tracks its own shown flag. Awake deactivates the object because m_show
 * starts false, and Show changes it only on a real change, through the overridable OnShow. It also
 * provides lookups of named descendants with error logging, click handler wiring through
 * UIEventListener, and a ZOrder mapped to the depth of an optional UIWidget.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    public abstract class UIView : MonoAbstract
    {
        private UIWidget m_widget;
        private bool m_show = false;

        protected override void onAwake()
        {
            base.onAwake();

            m_widget = GetComponent<UIWidget>();

            // Every view is inactive after Awake regardless of its saved active state; Show must
            // be called to display it.
            gameObject.SetActive(m_show);
        }

        protected T GetNode<T>(string name) where T : Component
        {
            var tf = Trans.FindRecursively(name);
            if (tf == null)
            {
                LogError("没找到需要的节点:'{0}'", name);
                return null;
            }
            // Returns null with an error logged when the node lacks T, so callers must check for
            // null.
            var t = tf.GetComponent<T>();
            if (t == null)
            {
                LogError("找到需要的名为'{0}'的节点，但其不含预料的组件:{1}", name, typeof(T).ToString());
            }
            return t;
        }

        protected Transform GetNode(string name)
        {
            var tf = Trans.FindRecursively(name);
            if (tf == null)
            {
                LogError("没找到需要的节点:'{0}'", name);
            }
            return tf;
        }

        protected void AddClickHandler(GameObject target, UIEventListener.VoidDelegate handler)
        {
            if (target == null)
            {
                return;
            }
            var listener = UIEventListener.Get(target);
            listener.onClick += handler;
        }


        protected void RemoveClickHandler(GameObject target, UIEventListener.VoidDelegate handler)
        {
            if (target == null)
            {
                return;
            }
            UIEventListener listener = UIEventListener.Get(target);
            listener.onClick -= handler;
        }

        public void Show()
        {
            Show(true);
        }

        public void Show(bool show)
        {
            // Repeated calls with the same value are ignored, so OnShow and the open and close
            // events built on it fire once per change.
            if (m_show != show)
            {
                m_show = show;
                OnShow(show);
            }
        }

        public virtual int ZOrder
        {
            get
            {
                if (m_widget != null)
                {
                    return m_widget.depth;
                }
                else
                {
                    // A view without a UIWidget reports 0, so setting ZOrder then shifts depth by
                    // the full value given.
                    return 0;
                }
            }
            set
            {
                var z = this.ZOrder;
                NGUITools.AdjustDepth(gameObject, value - z);
            }
        }

        public bool HiddenSelf
        {
            get
            {
                return !m_show;
            }
        }

        public bool HiddenInHierarchy
        {
            get
            {
                if (!m_show)
                {
                    return true;
                }
                // True when the view is hidden itself or when it or any ancestor is inactive.
                return !gameObject.activeInHierarchy;
            }
        }

        protected virtual void OnShow(bool show)
        {
            gameObject.SetActive(show);
        }
    }
}
