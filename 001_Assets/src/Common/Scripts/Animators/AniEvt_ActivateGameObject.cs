/*
 * Sets m_gameObject's active state to m_active when a matching animation event fires, and to the
 * opposite value when the animation is interrupted. If no string parameter is configured, the
 * target object's name is used as the event key.
 */
using UnityEngine;
using Cyvezo;
using Cyvezo.Common;


namespace Common.Scripts.Animators
{
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/ActivateGameObject")]
    public class AniEvt_ActivateGameObject : AniEvtHandlerBase
    {
        public GameObject m_gameObject;
        public bool m_active = false;

        protected override void onAwake()
        {
            base.onAwake();
            if (string.IsNullOrEmpty(m_stringParam) && m_gameObject != null)
            {
                m_stringParam = m_gameObject.name;
            }
        }
        protected override void OnFire()
        {
            Active();
        }

        protected override void OnStop()
        {
            Deactive();
        }

        void Active()
        {
            if (!m_gameObject)
            {
                LogError("m_gameObject没有赋值");
                return;
            }

            m_gameObject.SetActive(m_active);
        }

        void Deactive()
        {
            if (!m_gameObject)
            {
                LogError("m_gameObject没有赋值");
                return;
            }
            // With m_active false, firing hides the object and an interruption shows it again.
            m_gameObject.SetActive(!m_active);
        }
    }
}
