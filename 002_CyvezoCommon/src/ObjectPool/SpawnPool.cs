/*
 * Object pools: a SpawnPool component registers itself in PoolManager.Pools under its name, makes
 * or reuses instances of its prefabs on Spawn and parks them inactive on Despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvezo.Common.ObjectPool
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public List<Transform> prefabs = new List<Transform>();

        private readonly Dictionary<Transform, Transform> m_prefabOf = new Dictionary<Transform, Transform>();
        private readonly List<Transform> m_despawned = new List<Transform>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = name;
            }
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            // A newer pool of the same name (a result shown again) stays registered.
            SpawnPool p;
            if (PoolManager.Pools.TryGetValue(poolName, out p) && ReferenceEquals(p, this))
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            Transform inst = m_despawned.Find(t => t != null && m_prefabOf[t] == prefab);
            if (inst != null)
            {
                m_despawned.Remove(inst);
            }
            else
            {
                inst = Instantiate(prefab.gameObject).transform;
                inst.name = prefab.name;
                m_prefabOf[inst] = prefab;
            }
            inst.SetParent(parent != null ? parent : transform, false);
            inst.position = position;
            inst.rotation = rotation;
            inst.gameObject.SetActive(true);
            return inst;
        }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            return Spawn(prefab, parent != null ? parent.position : prefab.position, parent != null ? parent.rotation : prefab.rotation, parent);
        }

        public Transform Spawn(string prefabName, Vector3 position, Quaternion rotation, Transform parent)
        {
            var prefab = FindPrefab(prefabName);
            return prefab == null ? null : Spawn(prefab, position, rotation, parent);
        }

        public Transform Spawn(string prefabName, Transform parent)
        {
            var prefab = FindPrefab(prefabName);
            return prefab == null ? null : Spawn(prefab, parent);
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null || !m_prefabOf.ContainsKey(instance) || m_despawned.Contains(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : transform, false);
            m_despawned.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            Despawn(instance, seconds, transform);
        }

        public void Despawn(Transform instance, float seconds, Transform parent)
        {
            StartCoroutine(DespawnLater(instance, seconds, parent));
        }

        public void DespawnAll()
        {
            foreach (var inst in new List<Transform>(m_prefabOf.Keys))
            {
                Despawn(inst);
            }
        }

        private IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance, parent);
        }

        private Transform FindPrefab(string prefabName)
        {
            var prefab = prefabs.Find(p => p != null && p.name == prefabName);
            if (prefab == null)
            {
                CyvezoDebug.LogError("SpawnPool {0}: 没有名为{1}的prefab", poolName, prefabName);
            }
            return prefab;
        }
    }
}
