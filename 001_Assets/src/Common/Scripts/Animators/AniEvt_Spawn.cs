/*
 * Spawns a named prefab from a named object pool when an animation event fires. The pool is looked
 * up in PoolManager.Pools on every fire. The spawned object goes under m_parent or, if that is
 * unset, under this component's own transform.
 */
using UnityEngine;
using Cyvezo.Common.ObjectPool;

namespace Common.Scripts.Animators
{
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/Spawn")]
    public class AniEvt_Spawn: AniEvtHandlerBase
    {
        [SerializeField]
        [Tooltip("模型预制")]
        private Transform m_parent;
        [SerializeField]
        private string m_parentRootName = string.Empty;
        [SerializeField]
        [Tooltip("对象池的名字")]
        private string m_poolName = string.Empty;
        [Tooltip("要从对象池里生成的物体的名字")]
        [SerializeField]
        private string m_prefabName = string.Empty;

        protected override void OnFire()
        {
            SpawnPool m_spawnPool = null;
            // An empty pool name or prefab name logs an error and spawns nothing.
            if (string.IsNullOrEmpty(m_poolName))
            {
                LogError("m_pool_name IsNullOrEmpty");
                return;
            }
            if (PoolManager.Pools.TryGetValue(m_poolName, out m_spawnPool))
            {
                if (!m_parent)
                {
                    // The fallback is stored in the field, so later fires reuse this transform
                    // without checking again.
                    m_parent= gameObject.transform;
                }
                if (string.IsNullOrEmpty(m_prefabName))
                {
                    LogError("m_spawn_name IsNullOrEmpty");
                    return;
                }
                var parent = m_spawnPool.Spawn(m_prefabName, m_parent);
            }
            else
            {
                // A missing pool only logs an error; nothing is spawned.
                LogError("未找到名为{0} 的对象池", m_poolName);
            }
        }
    }
}
