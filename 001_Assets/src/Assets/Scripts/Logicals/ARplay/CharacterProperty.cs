using UnityEngine;

using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 角色模型属性
    /// 这个组件用于为具有角色模型的对象提供其带有属性的骨骼节点信息。
    /// </summary>
    public class CharacterProperty : MonoAbstract
    {
        /// <summary>
        /// 头
        /// </summary>
        public Transform m_head;

        /// <summary>
        /// 神兽/坐骑
        /// </summary>
        public Transform m_daoju;

        /// <summary>
        /// 左手
        /// </summary>
        public Transform m_weapon_left;

        /// <summary>
        /// 右手
        /// </summary>
        public Transform m_weapon_right;

        /// <summary>
        /// 左脚
        /// </summary>
        public Transform m_foot_left;

        /// <summary>
        /// 右脚
        /// </summary>
        public Transform m_foot_right;







    }
}
