/*
 * Singleton loader that resolves named assets by family, serving them from AssetCache when present
 * and otherwise loading them from a registered asset-bundle root or from Resources. Synchronous
 * methods load, cache and, for prefabs, instantiate at once. Callback methods share one AssetCache
 * request per asset, so callers that arrive during a load join it, and a coroutine answers every
 * waiting requester when Resources.LoadAsync finishes. Prefab instances are tagged with a
 * CachedInstanceGo component, and a GameObjectLinker on a prefab redirects instantiation to its
 * target. OnInit(param) must run first: it initialises AssetCache and sets IsReady.
 */
using Cyvezo.Common;
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Cyvezo.Common.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Common.Assets
{
    public class AssetLoader : Cyvezo.Common.Singleton<AssetLoader>
    {
        /// <summary>
        /// Each callback gets back the name or path it asked for plus the callbackData passed in,
        /// so one handler can serve several requests.
        /// </summary>
        public delegate void ObjectCallback(string name, UnityEngine.Object obj, object callbackData);
        public delegate void GameObjectCallback(string name, GameObject go, object callbackData);
        public delegate void FileCallback(string path, bool success, byte[] bytes, object callbackData);

        // For game objects loaded via Resources.Load then Instantiate:
        private readonly Vector3 SPAWN_POS_CAMERA_OFFSET = new Vector3(0, 0, -5000);
        /// <summary>
        /// Set to true only at the end of OnInit(param), after AssetCache is initialised; IsReady
        /// reports it.
        /// </summary>
        private bool m_ready;

        /// <summary>
        /// Instances created by WaitThenCallGameObjectCallback stay in this list from instantiation
        /// until the end of that frame, just before their callback runs; IsWaitingOnObject queries
        /// it.
        /// </summary>
        private List<GameObject> m_waitingOnObjects = new List<GameObject>();
        
        AssetLoader()
        {

            // The bundle map must exist before any load, since UseAssetBundleFunc reads it on
            // every immediate and asynchronous load.
            m_assetToBundleRootMap = new Dictionary<string, AssetBundleRoot>();
        }

        protected override void OnInit()
        {
            base.OnInit();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            // AssetCache is initialised with this singleton's logger before any lookup or add can
            // happen.
            AssetCache.Init(m_logger);

            // On application quit every cache is force-cleared through OnDoApplicationQuit.
            MainThread.Instance.OnDoApplicationQuit += OnDoApplicationQuit;
            this.PreloadBundles();
            m_ready = true;
        }

        protected override void OnUnInit()
        {
            AssetCache.Uninit();

            // MainThread may already be gone during teardown, so the unsubscribe is guarded.
            if (MainThread.Instance != null)
            {
                MainThread.Instance.OnDoApplicationQuit -= OnDoApplicationQuit;
            }

            m_waitingOnObjects.Clear();

            base.OnUnInit();
        }

        protected override void OnDestroyInstance()
        {
            m_waitingOnObjects = null;
            base.OnDestroyInstance();
        }

        public bool IsReady { get { return m_ready; } }

        public void Reset()
        {
            this.PreloadBundles();
        }

        public bool IsWaitingOnObject(GameObject go)
        {
            return m_waitingOnObjects.Contains(go);
        }
        #region AssetBundle

        /// <summary>
        /// Maps a full asset name to the bundle root that loads it; any name present here is loaded
        /// from that root instead of Resources.
        /// </summary>
        private Dictionary<string, AssetBundleRoot> m_assetToBundleRootMap;
        public void AddAssetBundleMap(string assetName, AssetBundleRoot root, string assetBundlePath, string assetNameInBundle)
        {
            // The root keeps its own name-to-bundle entry while this map records which root owns
            // the name; both are updated together so RemoveAssetBundleMap can undo them as a pair.
            root.AddMap(assetName, assetBundlePath, assetNameInBundle);
            m_assetToBundleRootMap[assetName] = root;
        }
        public bool RemoveAssetBundleMap(string assetName)
        {
            AssetBundleRoot root = null;
            if (m_assetToBundleRootMap.TryGetValue(assetName, out root))
            {
                m_assetToBundleRootMap.Remove(assetName);
                root.RemoveMap(assetName);
                return true;
            }
            return false;
        }
        public void ClearAssetBundleMap(AssetBundleRoot root)
        {
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> rootValues = new List<string>();
            foreach (var pair in m_assetToBundleRootMap)
            {
                if (pair.Value == root)
                {
                    rootValues.Add(pair.Key);
                }
            }
            foreach (var assetName in rootValues)
            {
                m_assetToBundleRootMap.Remove(assetName);
            }
            root.ClearMap();
        }
        private bool UseAssetBundleFunc(Asset asset)
        {
            if (m_assetToBundleRootMap.ContainsKey(asset.Name))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Load

        //读取一个普通的文件
        public bool LoadFile(string path, FileCallback callback)
        {
            return LoadFile(path, callback, null);
        }
        public bool LoadFile(string path, FileCallback callback, object callbackData)
        {
            // An empty path is reported at once through the callback with an empty path, failure
            // and null bytes, and no read is started.
            if(string.IsNullOrEmpty(path))
            {
                this.LogWarning("AssetLoader.LoadFile() - path was null or empty");
                if(callback != null)
                {
                    callback(string.Empty, false,null, callbackData);
                }
                return false;
            }
            // The listener carries path, callback and user data through FileUtils.Read and comes
            // back as the result's UserData in FileReadCallback.
            FileReadResultListener fileListener = new FileReadResultListener();
            fileListener.Path = path;
            fileListener.Callback = callback;
            fileListener.UserData = callbackData;
            Cyvezo.Common.Utils.FileUtils.Read(path, FileReadCallback, fileListener);
            return true;
        }
        private void FileReadCallback(Cyvezo.Common.Files.FileReadResult result)
        {
            this.LogDebug("File读取回调:success={0},path={1}", result.Success, result.Path);
            FileReadResultListener listener = result.UserData as FileReadResultListener;
            byte[] bytes = null;
            if(result.Success)
            {
                // Bytes are read only on success; on failure the callback still fires, with null
                // bytes.
                bytes = result.ReadAllFromStream();
            }
            listener.Fire(result.Success, bytes);
        }
        class FileReadResultListener : EventListener<AssetLoader.FileCallback>
        {
            public string Path { get; set; }

            /// <summary>
            /// Reports the path stored when the read was requested, not the path from the read
            /// result.
            /// </summary>
            public void Fire(bool success,byte[] bytes)
            {
                m_callback(Path, success, bytes, m_userData);
            }
        }
        // Public Asset Loading Methods
        public bool LoadObject(string assetName, AssetFamily family, ObjectCallback callback, object callbackData, bool persistent = false)
        {
            // An empty name returns false without invoking the callback; otherwise
            // LoadCachedObject may call back immediately (cache hit or earlier failure) or after
            // an asynchronous load.
            if (string.IsNullOrEmpty(assetName))
            {
                this.Log("AssetLoader.LoadObject():assetName was null or empty");
                return false;
            }
            Asset asset = new Asset(assetName, family, persistent);
            LoadCachedObject(asset, callback, callbackData);
            return true;
        }

        public UnityEngine.Object LoadObjectImmediately(Asset asset)
        {
            // A cache hit marks the asset as used again and returns it without reloading.
            AssetCache.CachedAsset cachedAsset = AssetCache.Find(asset);
            if (cachedAsset != null)
            {
                cachedAsset.BeUsed();
				return cachedAsset.AssetObject;
            }

            UnityEngine.Object unityAsset = null;
            // Names registered in the bundle map load synchronously from their root; anything else
            // is loaded from Resources by the asset's Path.
            if (UseAssetBundleFunc(asset))
            {
                AssetBundleRoot root = m_assetToBundleRootMap[asset.Name];
                unityAsset = root.LoadAsset(asset.Name);
            }
            else
            {
                unityAsset = Resources.Load(asset.Path);
			}
            // Only non-null results are cached, so a missing asset is looked up afresh on the next
            // call.
            if (unityAsset != null)
            {
                CacheAsset(asset, unityAsset);                
            }
            return unityAsset;
        }

        // NOTE: Only works for assets in "GameObjects" family (Prefabs).
        public GameObject LoadGameObject(string name, bool usePrefabPos, bool persistent = false)
        {
            Asset asset = new Asset(name, AssetFamily.GameObject, persistent);
            return LoadGameObjectImmediately(asset, usePrefabPos);
        }
        // NOTE: Only works for assets in "GameObjects" family (Prefabs).
        public T LoadGameObject<T>(string name, bool usePrefabPos, bool persistent = false) where T : Component
        {
            Asset asset = new Asset(name, AssetFamily.GameObject, persistent);
            return LoadComponentImmediately<T>(asset, usePrefabPos);
        }
        public bool LoadGameObject(string name, GameObjectCallback callback, object callbackData = null, bool persistent = false)
        {
            // The callback forms here and below pass usePrefabPos as true, so instances keep the
            // prefab's own position.
            return LoadPrefab(name, AssetFamily.GameObject, true, callback, callbackData, persistent);
        }

        //[Resources_Go]
        // 资源地址如Resources_go\135App\Parent.prefab, 名称写成135App/Parent
        // NOTE: Only works for assets in "Resources_Go" family (prefabs)
        public GameObject LoadResourceGo(string name, bool usePrefabPos, bool persistent = false)
        {
            Asset asset = new Asset(name, AssetFamily.Resources_Go, persistent);
            return LoadGameObjectImmediately(asset, usePrefabPos);
        }
        // NOTE: Only works for assets in "Resources_Go" family (prefabs)
        public T LoadResourceGo<T>(string name, bool usePrefabPos = true, bool persistent = false) where T : Component
        {
            Asset asset = new Asset(name, AssetFamily.Resources_Go, persistent);
            return LoadComponentImmediately<T>(asset, usePrefabPos);
        }
        // NOTE: Only works for assets in "Resources_Go" family (prefabs)
        public bool LoadResourceGo(string name, GameObjectCallback callback, object callbackData = null, bool persistent = false)
        {
            return LoadPrefab(name, AssetFamily.Resources_Go, true, callback, callbackData, persistent);
        }


        public bool LoadPrefab(string assetName, AssetFamily family, bool usePrefabPos, GameObjectCallback callback, object callbackData,
                bool persistent = false, UnityEngine.Object fallback = null)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                this.LogWarning("AssetLoader.LoadPrefab() - name was null or empty");
                return false;
            }
            Asset asset = new Asset(assetName, family, persistent);
            LoadCachedPrefab(asset, usePrefabPos, callback, callbackData, fallback);
            return true;
        }

        public bool LoadSound(string soundName, GameObjectCallback callback, object callbackData = null, bool persistent = false, GameObject fallback = null)
        {
            return LoadPrefab(soundName, AssetFamily.Sound, true, callback, callbackData, persistent, fallback);
        }

        // NOTE: Only works for assets in "Sound" family.
        public GameObject LoadSound(string name, bool usePrefabPos = true, bool persistent = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is logged as an error and returns null before any Asset is built.
                this.LogError("AssetLoader.LoadSound() - name没有给予 或为空");
                return null;
            }

            Asset asset = new Asset(name, AssetFamily.Sound, persistent);
            return LoadGameObjectImmediately(asset, usePrefabPos);
        }

        // NOTE: Only works for assets in "Texture" family.
        public Texture LoadTexture(string name, bool persistent = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                this.LogError("AssetLoader.LoadTexture() - name没有给予 或为空");
                return null;
            }

            Asset asset = new Asset(name, AssetFamily.Texture, persistent);
            UnityEngine.Object unityAsset = LoadObjectImmediately(asset);
            // A loaded object of another type is logged and reported as null, though
            // LoadObjectImmediately has already cached it.
            if (unityAsset == null || !(unityAsset is Texture))
            {
                this.LogError("AssetLoader.LoadTexture() - asset {0} ,期望是一个Texture，但加载出来是null或者是其他类型", name);
                return null;
            }

            return (Texture)unityAsset;
        }
        // NOTE: Only works for assets in "Texture" family.
        public bool LoadTexture(string name, ObjectCallback callback, object callbackData = null, bool persistent = false)
        {
            return LoadObject(name, AssetFamily.Texture, callback, callbackData, persistent);
        }
        #endregion
        #region Private Functions

        private void OnDoApplicationQuit()
        {
            // Clears every cache when the application quits, persistent or not as AssetCache
            // decides.
            AssetCache.ForceClearAllCaches();
        }

        private void LogMissingAsset(AssetFamily family, string assetName)
        {
            this.LogError("{0}[family={1}] 为找到该资源", assetName, family);
        }

        private void CacheAsset(Asset asset, UnityEngine.Object assetObject)
        {
            // Wraps the loaded object with its Asset key so later Find calls on the same asset
            // return it.
            AssetCache.CachedAsset cachedAsset = new AssetCache.CachedAsset(asset, assetObject);
            AssetCache.Add(asset, cachedAsset);
        }

        private void PreloadBundles()
        {
           
        }
        
        // Caller must call INSTANTIATE.
        private Vector3 NewGoSpawnPos(UnityEngine.Object prefab)
        {
            // With no main camera the instance spawns at the origin; otherwise at the camera
            // position plus SPAWN_POS_CAMERA_OFFSET, e.g. a camera at (0, 10, -10) gives (0, 10,
            // -5010).
            if(Camera.main == null)
            {
                return Vector3.zero;
            }
            return Camera.main.transform.position + SPAWN_POS_CAMERA_OFFSET;
        }

        private GameObject LoadGameObjectPrefabImmediately(Asset asset, bool usePrefabPos)
        {
            // The prefab comes through LoadObjectImmediately, so it is cached before the
            // GameObject type check.
            UnityEngine.Object unityAsset = LoadObjectImmediately(asset);
            if (unityAsset == null || !(unityAsset is GameObject))
            {
                this.LogError("AssetLoader.LoadGameobjectImmediately() - asset {0} 期望的是一个Gameobject，但加载出来为null或不是Gameobject", asset.Name);
                return null;
            }
            GameObject prefabGo = (GameObject)unityAsset;
            // When the linker's m_target is empty, the prefab carrying the linker is used itself
            // and only a warning is logged.
            GameObjectLinker linker = prefabGo.GetComponent<GameObjectLinker>();
            if (linker != null)
            {// 含有GameObjectLinker组件，linker本身不会被实例化，而它目标指向的Gameobject对象
                if (linker.m_target != null)
                {
                    prefabGo = linker.m_target;
                }
                else 
                {
                    this.LogWarning("AssetLoader.LoadGameObjectPrefabImmediately() - asset {0} 含有GameObjectLinker组件，但m_target=null，无视", asset.Name);
                }
            }

            return prefabGo;
        }

        private GameObject LoadGameObjectImmediately(Asset asset, bool usePrefabPos)
        {
            GameObject prefabGo = LoadGameObjectPrefabImmediately(asset, usePrefabPos);
            if(prefabGo == null)
            {
                return null;
            }
            GameObject instanceGO = null;
            // usePrefabPos keeps the prefab's own transform; otherwise the copy is placed behind
            // the main camera via NewGoSpawnPos with the prefab's rotation.
            if (usePrefabPos)
            {
                instanceGO = (GameObject)UnityEngine.Object.Instantiate(prefabGo);
            }
            else
            {
                instanceGO = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefabGo, NewGoSpawnPos(prefabGo), prefabGo.transform.rotation);
            }

            // The CachedInstanceGo component ties the instance back to its Asset in AssetCache.
            AssetCache.CachedInstanceGo instance = instanceGO.AddComponent<AssetCache.CachedInstanceGo>();
            instance.SetAsset(asset);


            return instanceGO;
        }

        private T LoadComponentImmediately<T>(Asset asset, bool usePrefabPos) where T : Component
        {

            GameObject prefabGo = LoadGameObjectPrefabImmediately(asset, usePrefabPos);
            if (prefabGo == null)
            {
                return null;
            }

            // The component is checked on the prefab before instantiating, so a missing component
            // creates no instance; the asset is then reported unused to AssetCache.
            T component = prefabGo.GetComponent<T>();
            if (component == null)
            {
                this.LogError("AssetLoader.LoadComponentImmediately() - asset {0} 不含有预期的组件{1}", asset.Name, typeof(T).ToString());
                AssetCache.UnUsed(asset.Family, asset.Name);
                return null;
            }

            GameObject instanceGO = null;
            if (usePrefabPos)
            {
                instanceGO = (GameObject)UnityEngine.Object.Instantiate(prefabGo);
            }
            else
            {
                instanceGO = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefabGo, NewGoSpawnPos(prefabGo), prefabGo.transform.rotation);
            }

            AssetCache.CachedInstanceGo instance = instanceGO.AddComponent<AssetCache.CachedInstanceGo>();
            instance.SetAsset(asset);

            // The returned component belongs to the new instance, not to the prefab.
            return instanceGO.GetComponent<T>();
        }


        private void LoadCachedObject(Asset asset, ObjectCallback callback, object callbackData)
        {
            // A null name is answered synchronously with a null name and null object.
            if (asset.Name == null)
            {
                if (callback != null)
                {
                    callback(null, null, callbackData);
                }
                return;
            }

            long binaryTimeStamp = TimeUtils.BinaryStamp();

            // A cache hit marks the asset used and calls back synchronously, before LoadObject
            // returns.
            AssetCache.CachedAsset cachedAsset = AssetCache.Find(asset);
            if (cachedAsset != null)
            {
                cachedAsset.BeUsed();
                if (callback != null)
                {
                    callback(asset.Name, cachedAsset.AssetObject, callbackData);
                }
            }
            else
            {
                // 资源没有被缓存，我们看它是不是在进行中，然后加入监听者
                AssetCache.ObjectCacheRequest request = AssetCache.GetRequest<AssetCache.ObjectCacheRequest>(asset);
                if (request != null)
                {
                    // Joining an existing request refreshes its last-request time.
                    request.LastRequestTimestamp = binaryTimeStamp;
                    // A request already marked failed answers at once with null instead of
                    // queuing, since no new load is started while that request stays registered.
                    if (request.DidFail)
                    {
                        if (callback != null)
                        {
                            callback(asset.Name, null, callbackData);
                        }
                    }
                    else
                    {
                        request.AddRequester(callback, callbackData);
                    }
                }
                else
                {
                    // The first caller creates the request, registers itself as a requester and
                    // stores it in AssetCache before the coroutine starts, so callers arriving
                    // during the load find it and join.
                    request = new AssetCache.ObjectCacheRequest();
                    request.Persistent = asset.IsPersistent;
                    request.CreatedTimestamp = binaryTimeStamp;
                    request.LastRequestTimestamp = binaryTimeStamp;
                    request.AddRequester(callback, callbackData);
                    AssetCache.AddRequest(asset, request);

                    // The closure keeps the request reachable even after the loader removes it
                    // from AssetCache on success; OnLoadComplete then receives the loaded object.
                    Action<AssetCache.CachedAsset> successCallback = (cachedAssetA) =>
                    {
                        request.OnLoadComplete(asset.Name, cachedAssetA.AssetObject);
                    };

                    StartCoroutine(CreateCachedAsset(request, asset, successCallback, null));
                }
            }
        }

        private IEnumerator CreateCachedAsset<RequestType>(RequestType request, Asset asset, Action<AssetCache.CachedAsset> successCallback, UnityEngine.Object fallback) where RequestType : AssetCache.CacheRequest
        {
            // StartLoading and StopLoading bracket the whole load so AssetCache knows this name is
            // in flight.
            AssetCache.StartLoading(asset.Name);

            if (UseAssetBundleFunc(asset))
            {
                throw new NotImplementedException("使用AssetBundle的异步加载尚未实现");
            }
            else
            {
                // Waits for the Resources load, including its fallback handling, to finish before
                // the cache is checked.
                yield return StartCoroutine(this.CreateCachedAsset_FromResources<RequestType>(request, asset, fallback));
            }


            AssetCache.CachedAsset cachedAsset = AssetCache.Find(asset);

            // successCallback runs only when the request succeeded and the asset, real or
            // fallback, is now cached; a failed load is reported only through OnLoadFailed.
            if (request.DidSucceed && cachedAsset != null)
            {
                successCallback(cachedAsset);
            }

            AssetCache.StopLoading(asset.Name);

            yield break;
        }

        private void LoadCachedPrefab(Asset asset, bool usePrefabPos, GameObjectCallback callback, object callbackData, UnityEngine.Object fallback)
        {
            if (asset.Name == null)
            {
                if (callback != null)
                {
                    callback(null, null, callbackData);
                }
                return;
            }

            long binaryTimeStamp = TimeUtils.BinaryStamp();

            AssetCache.CachedAsset cachedAsset = AssetCache.Find(asset);
            if (cachedAsset != null)
            {
                cachedAsset.BeUsed();
                // A cache hit still goes through the coroutine, so it is instantiated and called
                // back the same way as a fresh load.
                StartCoroutine(WaitThenCallGameObjectCallback(asset, cachedAsset.AssetObject, usePrefabPos, callback, callbackData));
                return;
            }

            // 资源没有被缓存，我们看它是不是在进行中，然后加入监听者
            AssetCache.PrefabCacheRequest request = AssetCache.GetRequest<AssetCache.PrefabCacheRequest>(asset);
            if (request != null)
            {
                request.LastRequestTimestamp = binaryTimeStamp;
                if (request.DidFail)
                {
                    if (callback != null)
                    {
                        callback(asset.Name, null, callbackData);
                    }
                }
                else
                {
                    request.AddRequester(callback, callbackData);
                }
            }
            else
            {
                request = new AssetCache.PrefabCacheRequest();
                request.Persistent = asset.IsPersistent;
                request.CreatedTimestamp = binaryTimeStamp;
                request.LastRequestTimestamp = binaryTimeStamp;
                request.AddRequester(callback, callbackData);
                AssetCache.AddRequest(asset, request);

                Action<AssetCache.CachedAsset> successCallback = (cachedAssetA) =>
                {
                    // Each requester gets its own instance and its own end-of-frame callback.
                    foreach (AssetCache.GameObjectRequester requester in request.GetRequesters())
                    {
                        StartCoroutine(WaitThenCallGameObjectCallback(asset, cachedAssetA.AssetObject, usePrefabPos, requester.m_callback, requester.m_callbackData));
                    }
                };

                StartCoroutine(CreateCachedAsset(request, asset, successCallback, fallback));
            }
        }

        private IEnumerator WaitThenCallGameObjectCallback(Asset asset, UnityEngine.Object prefab, bool usePrefabPos, GameObjectCallback callback, object callbackData)
        {
            string assetName = asset.Name;
            if (prefab is GameObject)
            {
                // The asset counts as loading in AssetCache until the end-of-frame wait is over.
                AssetCache.StartLoading(assetName);

                GameObject prefabGo = (GameObject)prefab;
                GameObjectLinker linker = prefabGo.GetComponent<GameObjectLinker>();
                if (linker != null)
                {
                    if (linker.m_target != null)
                    {
                        prefabGo = linker.m_target;
                    }
                    else
                    {
                        this.LogWarning("AssetLoader.WaitThenCallGameObjectCallback() - asset {0} 含有GameObjectLinker组件，但m_target=null，无视", asset.Name);
                    }
                }

                GameObject instance = null;
                if(usePrefabPos)
                {
                    instance = (GameObject)UnityEngine.Object.Instantiate(prefabGo);
                }
                else
                {
                    instance = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)prefabGo, NewGoSpawnPos(prefabGo), prefabGo.transform.rotation);
                }


                AssetCache.CachedInstanceGo comp = instance.AddComponent<AssetCache.CachedInstanceGo>();
                comp.SetAsset(asset);

                // The instance is listed as waiting for one frame so IsWaitingOnObject can tell
                // that its callback has not yet run.
                m_waitingOnObjects.Add(instance);

                yield return new WaitForEndOfFrame();

                m_waitingOnObjects.Remove(instance);

                AssetCache.StopLoading(assetName);

                // The callback is skipped if the asset has left the cache during the wait or
                // GeneralUtils rejects the callback; the instance is not destroyed here either
                // way.
                if (AssetCache.HasItem(asset) && GeneralUtils.IsCallbackValid(callback))
                {
                    callback(assetName, instance, callbackData);
                }
                
            }
            else
            {
                // A cached object that is not a GameObject is logged and answered with null,
                // without instantiating.
                this.LogError("AssetLoader.WaitThenCallGameObjectCallback() - {0} 不是一个GameObject (prefab={1})", assetName, prefab.name);
                if (callback != null)
                {
                    callback(assetName, null, callbackData);
                }
            }
        }

        private IEnumerator CreateCachedAsset_FromResources<RequestType>(RequestType request, Asset asset, UnityEngine.Object fallback) where RequestType : AssetCache.CacheRequest
        {
            // Resources.LoadAsync takes the asset's Path; yielding the request resumes the
            // coroutine once loading completes.
            ResourceRequest resourceRequest = Resources.LoadAsync(asset.Path);
            yield return resourceRequest;

            if (resourceRequest.asset == null)
            {
                // With a fallback, the miss is logged, the fallback is cached under this asset's
                // key and the request completes as a success, so callers receive the fallback.
                if (fallback != null)
                {
                    LogMissingAsset(asset.Family, asset.Name);
                    this.LogError("Asset {0} in {1}" + "failed to load. Using fallback.", asset.Name, asset.Family);
                    AssetCache.RemoveRequest(asset);
                    CacheAsset(asset, fallback);

                    request.OnLoadSucceeded();
                }
                else
                {
                    // Without a fallback the request is not removed from AssetCache, so later
                    // callers that find it report DidFail and get null at once without another
                    // load.
                    request.OnLoadFailed(asset.Name);
                    this.LogError("Fatal Error: Asset not found in family: " + asset.Name);
                }
            }
            else
            {
                // The request is removed before caching so later calls hit the cache directly
                // instead of joining a finished request.
                AssetCache.RemoveRequest(asset);
                CacheAsset(asset, resourceRequest.asset);

                request.OnLoadSucceeded();
            }
        }

        #endregion
    }
}
