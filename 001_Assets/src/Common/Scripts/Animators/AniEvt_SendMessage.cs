/*
 * Calls a named method on a target object through Unity's SendMessage when an animation event
 * fires.
 */
using UnityEngine;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 向控制器发送消息
    /// </summary>
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/SendMsg")]
    public class AniEvt_SendMessage : AniEvtHandlerBase
    {
        public GameObject m_target;
        /// <summary>
        /// 调用的函数名称
        /// </summary>
        public string m_methodName;
        /// <summary>
        /// 调用选项
        /// </summary>
        public SendMessageOptions m_options = SendMessageOptions.DontRequireReceiver;
        protected override void OnFire()
        {
            if (m_target != null)
            {
                // No argument is passed, and with DontRequireReceiver a missing method is ignored.
                // A null target sends nothing.
                m_target.SendMessage(m_methodName, null, m_options);
            }
        }
    }
}
