/*
 * Cache of the assets AssetLoader has loaded, keyed by family and name, with a use count per asset:
 * the load that caches an asset counts one use, each cache hit (BeUsed) one more, UnUsed or the
 * destruction of an instance made from the asset (CachedInstanceGo) gives one back.
 * ClearUnusedCaches drops the non-persistent assets nobody uses and no load is touching;
 * ForceClearAllCaches drops everything. A request stands for a load in progress: callers asking for
 * the same asset meanwhile join it; a failed request stays, so later callers fail at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Assets
{
    public static class AssetCache
    {
        public class CachedAsset
        {
            private readonly Asset m_asset;
            private readonly UnityEngine.Object m_assetObject;
            private int m_useCount = 1;

            public CachedAsset(Asset asset, UnityEngine.Object assetObject)
            {
                m_asset = asset;
                m_assetObject = assetObject;
            }

            public Asset Asset { get { return m_asset; } }
            public UnityEngine.Object AssetObject { get { return m_assetObject; } }
            public int UseCount { get { return m_useCount; } }

            public void BeUsed()
            {
                m_useCount++;
            }

            internal void UnUsed()
            {
                if (m_useCount > 0)
                    m_useCount--;
            }
        }

        public abstract class CacheRequest
        {
            public bool Persistent;
            public long CreatedTimestamp;
            public long LastRequestTimestamp;

            public bool DidFail { get; private set; }
            public bool DidSucceed { get; private set; }

            public void OnLoadSucceeded()
            {
                DidSucceed = true;
            }

            /// <summary>
            /// The waiting requesters get a null object.
            /// </summary>
            public void OnLoadFailed(string assetName)
            {
                DidFail = true;
                NotifyFailed(assetName);
            }

            protected abstract void NotifyFailed(string assetName);
        }

        public class ObjectCacheRequest : CacheRequest
        {
            private readonly List<KeyValuePair<AssetLoader.ObjectCallback, object>> m_requesters = new List<KeyValuePair<AssetLoader.ObjectCallback, object>>();

            public void AddRequester(AssetLoader.ObjectCallback callback, object callbackData)
            {
                m_requesters.Add(new KeyValuePair<AssetLoader.ObjectCallback, object>(callback, callbackData));
            }

            public void OnLoadComplete(string name, UnityEngine.Object obj)
            {
                foreach (var r in m_requesters.ToArray())
                {
                    if (r.Key != null)
                        r.Key(name, obj, r.Value);
                }
            }

            protected override void NotifyFailed(string assetName)
            {
                OnLoadComplete(assetName, null);
            }
        }

        public class GameObjectRequester
        {
            public AssetLoader.GameObjectCallback m_callback;
            public object m_callbackData;
        }

        public class PrefabCacheRequest : CacheRequest
        {
            private readonly List<GameObjectRequester> m_requesters = new List<GameObjectRequester>();

            public void AddRequester(AssetLoader.GameObjectCallback callback, object callbackData)
            {
                m_requesters.Add(new GameObjectRequester() { m_callback = callback, m_callbackData = callbackData });
            }

            public List<GameObjectRequester> GetRequesters()
            {
                return new List<GameObjectRequester>(m_requesters);
            }

            protected override void NotifyFailed(string assetName)
            {
                foreach (var r in GetRequesters())
                {
                    if (r.m_callback != null)
                        r.m_callback(assetName, null, r.m_callbackData);
                }
            }
        }

        /// <summary>
        /// Put on every instance AssetLoader makes from a cached prefab; its destruction gives the
        /// use back.
        /// </summary>
        public class CachedInstanceGo : MonoBehaviour
        {
            private Asset m_asset;

            public void SetAsset(Asset asset)
            {
                m_asset = asset;
            }

            void OnDestroy()
            {
                if (m_asset != null)
                    UnUsed(m_asset.Family, m_asset.Name);
            }
        }

        private static Cyvezo.Common.Logger s_logger;
        private static readonly Dictionary<string, CachedAsset> s_cache = new Dictionary<string, CachedAsset>();
        private static readonly Dictionary<string, CacheRequest> s_requests = new Dictionary<string, CacheRequest>();
        private static readonly Dictionary<string, int> s_loading = new Dictionary<string, int>();

        private static string Key(AssetFamily family, string name)
        {
            return (int)family + ":" + name;
        }

        public static void Init(Cyvezo.Common.Logger logger)
        {
            s_logger = logger;
            ForceClearAllCaches();
        }

        public static void Uninit()
        {
            ForceClearAllCaches();
            s_logger = null;
        }

        public static CachedAsset Find(Asset asset)
        {
            CachedAsset cached;
            s_cache.TryGetValue(Key(asset.Family, asset.Name), out cached);
            return cached;
        }

        public static bool HasItem(Asset asset)
        {
            return Find(asset) != null;
        }

        public static void Add(Asset asset, CachedAsset cachedAsset)
        {
            s_cache[Key(asset.Family, asset.Name)] = cachedAsset;
        }

        public static void UnUsed(AssetFamily family, string name)
        {
            CachedAsset cached;
            if (name != null && s_cache.TryGetValue(Key(family, name), out cached))
                cached.UnUsed();
        }

        public static void UnUsed(AssetFamily family, UnityEngine.Object assetObject)
        {
            foreach (var cached in s_cache.Values)
            {
                if (cached.Asset.Family == family && cached.AssetObject == assetObject)
                {
                    cached.UnUsed();
                    return;
                }
            }
        }

        public static T GetRequest<T>(Asset asset) where T : CacheRequest
        {
            CacheRequest request;
            s_requests.TryGetValue(Key(asset.Family, asset.Name), out request);
            return request as T;
        }

        public static void AddRequest(Asset asset, CacheRequest request)
        {
            s_requests[Key(asset.Family, asset.Name)] = request;
        }

        public static void RemoveRequest(Asset asset)
        {
            s_requests.Remove(Key(asset.Family, asset.Name));
        }

        public static void StartLoading(string name)
        {
            int n;
            s_loading.TryGetValue(name, out n);
            s_loading[name] = n + 1;
        }

        public static void StopLoading(string name)
        {
            int n;
            if (!s_loading.TryGetValue(name, out n))
                return;
            if (n <= 1)
                s_loading.Remove(name);
            else
                s_loading[name] = n - 1;
        }

        public static void ForceClearAllCaches()
        {
            s_cache.Clear();
            s_requests.Clear();
            s_loading.Clear();
        }

        public static void ClearUnusedCaches()
        {
            var unused = new List<string>();
            foreach (var pair in s_cache)
            {
                CachedAsset c = pair.Value;
                if (c.UseCount <= 0 && !c.Asset.IsPersistent && !s_loading.ContainsKey(c.Asset.Name))
                    unused.Add(pair.Key);
            }
            foreach (var key in unused)
                s_cache.Remove(key);
            if (s_logger != null && unused.Count > 0)
                s_logger.PrintDebug("AssetCache: 清除{0}个未使用的资源", unused.Count);
        }
    }
}
