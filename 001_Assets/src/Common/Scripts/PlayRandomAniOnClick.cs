/*
 * Makes a tap on a character play a random animation state. On Start it locates the target, which
 * is a named descendant or this object itself, and requires an Animator there. It then finds a
 * collider on the target, or on a child in the configured layer, forces it to be a trigger and
 * subscribes to its NGUI click event; it also hashes the state names. Each click cross-fades into
 * one hashed state while avoiding an immediate repeat, and destroy unsubscribes the handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyvezo.Common;

namespace Common.Scripts
{
    /// <summary>
    /// 点击某Object时，随机触发clip
    /// </summary>
    [AddComponentMenu("Cyvezo/动画/点击某个Object时触发动画")]
    public class PlayRandomAniOnClick : MonoAbstract
    {
        /// <summary>
        /// Name of the descendant searched recursively; empty means this object is the target.
        /// </summary>
        public string m_targetName;

        /// <summary>
        /// 用于点击反应的layer名
        /// </summary>
        public string m_colliderLayerName;

        public List<string> m_animationNames;

        private bool m_inited;

        private GameObject m_target;
        private Animator m_targetAnimator;

        /// <summary>
        /// Index of the previous choice, kept so the next click picks a different state when there
        /// are several.
        /// </summary>
        private int m_lastIndex;

        private List<int> m_breaks;

        private Collider m_clickCollider;

        private UIEventListener m_evtListener;

        protected override void onStart()
        {
            base.onStart();
            Init();
        }


        protected override void onDestroy()
        {
            if (m_evtListener != null)
            {
                m_evtListener.onClick -= onClick;
                m_evtListener = null;
            }

            m_clickCollider = null;

            m_target = null;
            m_targetAnimator = null;
            base.onDestroy();
        }

        /// <summary>
        /// 1， 在后代中查找到目标物体m_targetAtar,寻找含有Collider(指定了ClickCollder)，判空
        /// 2， 在Collider上添加事件监听
        /// </summary>
        private void Init()
        {
            if (m_inited)
                return;

            // Set before any early return, so a failed lookup is not retried.
            m_inited = true;

            Transform parentTrans = null;
            if (string.IsNullOrEmpty(m_targetName))
            {
                parentTrans = Trans;
            }
            else
            {
                parentTrans = this.Trans.FindRecursively(m_targetName);
                if (parentTrans == null)
                {
                    LogWarning("未找到名为{0}的目标对象", m_targetName);
                    return;
                }
            }

            m_target = parentTrans.gameObject;

            m_targetAnimator = m_target.GetComponent<Animator>();
            if (m_targetAnimator == null)
            {
                LogWarning("不含有Animator组件");
                return;
            }

            // A collider directly on the target takes precedence. The layer filter only applies to
            // the search among descendants, which includes inactive ones.
            m_clickCollider = m_target.GetComponent<Collider>();
            if(m_clickCollider == null)
            {
                Collider[] colliders = m_target.GetComponentsInChildren<Collider>(true);
                var layer = LayerMask.NameToLayer(m_colliderLayerName);
                for (int i = 0; i < colliders.Length; i++)
                {
                    var temp = colliders[i];
                    if(temp.gameObject.layer == layer)
                    {
                        m_clickCollider = temp;
                        break;
                    }
                }
            }

            if (m_clickCollider != null)
            {
                if (m_clickCollider.isTrigger == false)
                {
                    m_clickCollider.isTrigger = true;
                    LogWarning(string.Format("Target {0} 上找到的Collider {1} 不是一个Trigger，请手动设置并保存", m_target.name, m_clickCollider.name));
                }

                // UIEventListener.Get returns the listener on that object, adding one if absent.
                // The handler is removed again in onDestroy.
                m_evtListener = UIEventListener.Get(m_clickCollider.gameObject);
                m_evtListener.onClick += onClick;
            }
            else
            {
                LogWarning(string.Format("avatar {0} 上及其子集上无Collider组件，会导致无法接受点击事件", m_target.name));
            }

            // Empty names are skipped, so positions in this list need not match m_animationNames.
            m_breaks = new List<int>();
            if (m_animationNames != null)
            {
                for (int i = 0; i < m_animationNames.Count; i++)
                {
                    if (!string.IsNullOrEmpty(m_animationNames[i]))
                        m_breaks.Add(Animator.StringToHash(m_animationNames[i]));
                }
            }
        }


        private void onClick(GameObject go)
        {
            if (m_breaks.Count == 0)
                return;

            if(m_breaks.Count == 1)
            {
                // Animator.CrossFade takes a transition duration normalized to the state length,
                // so 0.1 is a tenth of it.
                m_targetAnimator.CrossFade(m_breaks[0], 0.1f);
            }
            else
            {
                // With four states Random.Range returns 0 to 3. A repeat of the previous index is
                // pushed one forward, wrapping at the end.
                int newIndex = Random.Range(0, m_breaks.Count);
                if (m_lastIndex == newIndex)
                {
                    newIndex++;
                    if (newIndex >= m_breaks.Count)
                        newIndex = 0;
                }

                m_lastIndex = newIndex;

                m_targetAnimator.CrossFade(m_breaks[newIndex], 0.1f);
            }
        }
    }
}
