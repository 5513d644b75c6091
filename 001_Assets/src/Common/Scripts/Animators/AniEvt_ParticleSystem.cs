/*
 * Plays a group of particle systems found under one root object when an animation event fires, and
 * stops them when the event stops. onAwake collects the systems into a list once and hides the
 * root. Fire then places the root, optionally under a named node of the event source, shows it and
 * starts each system. Stop halts the systems but leaves the root active. The list is filled only
 * at awake, so systems added under the root later are never played.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;

namespace Common.Scripts.Animators
{
    /// <summary>
    /// 播放粒子
    /// </summary>
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/ParticleSystem")]
    public class AniEvt_ParticleSystem : AniEvtHandlerBase
    {
        /// <summary>
        /// 粒子的根节点，包含ParticleSystem为子节点或者孙节点
        /// </summary>
        public GameObject m_particleRoot;

        /// <summary>
        /// 挂接的点的名字
        /// </summary>
        public string m_attachNodeName;

        /// <summary>
        /// 特效根节点的偏移位置
        /// </summary>
        public Vector3 m_position = Vector3.zero;
        /// <summary>
        /// 特效根节点的旋转角度
        /// </summary>
        public Vector3 m_rotation = Vector3.zero;

        /// <summary>
        /// 指定播放和停止特效的时候是否考虑子系统，粒子系统有树形结构
        /// </summary>
        public bool m_withChildren = true;

        /// <summary>
        /// 在根节点下找到的粒子系统
        /// </summary>
        private List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();

        protected override void onAwake()
        {
            base.onAwake();
            if (m_particleRoot == null)
            {
                LogError("必须提供根节点");
                return;
            }
            // When the string parameter is empty, it falls back to the root's name.
            if (string.IsNullOrEmpty(m_stringParam))
                m_stringParam = m_particleRoot.name;

            GetSystems();
            if (m_particleSystems.Count == 0)
            {
                LogError("在节点'{0}'下没有找到粒子系统", m_particleRoot.name);
                return;
            }
            // The root is hidden here and shown again in Fire, so the effect stays invisible until
            // the first event.
            m_particleRoot.SetActive(false);
        }

        protected override void OnFire() { Fire(); }
        protected override void OnStop() { Stop(); }

        /// <summary>
        /// If the root itself has a ParticleSystem, only that one is used and its children are
        /// ignored. Otherwise each direct child adds its own system, or, if it has none, GetChild
        /// adds the systems on that child's direct children. The search therefore goes no deeper
        /// than two levels below the root.
        /// </summary>
        private void GetSystems()
        {
            Transform me = m_particleRoot.transform;
            var ps = m_particleRoot.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                m_particleSystems.Add(ps);
                return;
            }

            for (int i = 0; i < me.childCount; ++i)
            {
                var binder = me.GetChild(i);
                ps = binder.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    m_particleSystems.Add(ps);
                    continue;
                }

                GetChild(binder);
            }
        }
        private void GetChild(Transform parent)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                var child = parent.GetChild(i);
                var ps = child.GetComponent<ParticleSystem>();
                if (ps != null) m_particleSystems.Add(ps);
            }
        }

        private void Fire()
        {
            if (m_particleSystems.Count == 0)
            {
                LogError("没有添加粒子系统");
                return;
            }

            // With an attach name, the root is reparented under the node found from the event
            // source and given the offset in that node's space. If the node is missing, the root
            // keeps both its parent and its current placement.
            if (!string.IsNullOrEmpty(m_attachNodeName))
            {
                var attachPoint = m_aniEventSource.transform.FindRecursively(m_attachNodeName);
                if (attachPoint == null)
                {
                    LogWarning("未找到要挂接的点:'{0}'", m_attachNodeName);
                }
                else
                {
                    var me = m_particleRoot.transform;
                    me.parent = attachPoint;
                    me.localPosition = m_position;
                    me.localEulerAngles = m_rotation;
                }
            }
            else
            {
                // Without an attach name, the offset applies relative to whatever parent the root
                // already has.
                var me = m_particleRoot.transform;
                me.localPosition = m_position;
                me.localEulerAngles = m_rotation;
            }          
            m_particleRoot.SetActive(true);
            foreach (var ps in m_particleSystems)
            {
                // 如果是循环播放的粒子，而且在播放中，舍弃掉
                if (ps.isPlaying && ps.loop)
                {
                    continue;
                }
                // When m_withChildren is true, nested sub-systems also start; non-looping systems
                // restart on every fire.
                ps.Play(m_withChildren);
            }
        }
        private void Stop()
        {
            foreach (var ps in m_particleSystems)
            {
                // This only stops the systems; the root stays active and attached where Fire put
                // it.
                ps.Stop(m_withChildren);
            }
        }
    }
}
