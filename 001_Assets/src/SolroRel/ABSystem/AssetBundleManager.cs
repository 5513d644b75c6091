/*
 * Keeps one manager that merges dependency files into a shared map, creates and caches one loader
 * per bundle path, and hands loaded main assets back to callers, cloning GameObjects. Load either
 * answers at once from the table of loaded bundles, or subscribes the caller to the loader, marks
 * the manager busy and starts every pending loader. RequestLoadBundle throttles actual bundle
 * loads through a count of free request slots and a waiting queue; completion handlers free a
 * slot, record the bundle as loaded and drain the queue. A coroutine on a hidden persistent
 * GameObject sweeps every five seconds and disposes bundles reporting IsUnused, but only while
 * nothing is loading.
 */
using SolroRel.Core;
using Newtonsoft.Json;
using Cyvezo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using SolroRel.ABSystem.Loader;
using SolroRel.Utils;
using SolroRel.ABSystem.Model;
using Object = UnityEngine.Object;

namespace SolroRel.ABSystem
{
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        public delegate void LoaderCompleteHandler(AssetBundleLoader info);

        public delegate void LoadAssetCompleteHandler(Object asset);
        public delegate void LoadAssetCompleteHandler<T>(T asset) where T : Object;
        /// <summary>
        /// The error text is set only when success is false; on success it is null.
        /// </summary>
        public delegate void LoadDependencyFileHandler(bool success, string error);

        public static Version version = new Version(0,1,0);


        /// <summary>
        /// Loaded dependency files keyed by unified path; UnloadDependencyFile uses the stored file
        /// to know which entries to take out of the shared map.
        /// </summary>
        Dictionary<string, DependencyFile> _depFileDic = new Dictionary<string, DependencyFile>();
        /// <summary>
        /// Private, so no outside code can construct one; creates the persistent host component
        /// that OnInit needs to start the unused-bundle sweep.
        /// </summary>
        private AssetBundleManager()
        {
            _dependencyMap = new ABDependencyMap();
            GameObject obj = new GameObject("_AssetBundleManager_");
            _mono = obj.AddComponent<AssetBundelManagerMono>();
            UnityEngine.Object.DontDestroyOnLoad(obj);
        }

        //加载请求队列
        Queue<AssetBundleLoader> _requestQueue = new Queue<AssetBundleLoader>();
        //正在加载的请求队列
        List<AssetBundleLoader> _currentLoadQueue = new List<AssetBundleLoader>();
        //没加载未完成的loader集合
        HashSet<AssetBundleLoader> _nonCompleteLoaderSet = new HashSet<AssetBundleLoader>();
        //已经加载完成的bundle
        Dictionary<string, AssetBundleInfo> _loadedAssetBundle = new Dictionary<string, AssetBundleInfo>();
        //资源缓存
        Dictionary<string, AssetBundleLoader> _loaderCache = new Dictionary<string, AssetBundleLoader>();
        List<string> _builtinResList = new List<string>();


        protected override void OnInit()
        {
            base.OnInit();
            // Runs for the host object's whole lifetime, since DontDestroyOnLoad keeps it across
            // scene loads.
            _checkUnusedCoroutine = _mono.StartCoroutine(CheckUnused());
        }

        public void AddBuiltinResPath(string path)
        {
            _builtinResList.Add(path);
        }

        public void LoadDependencyFile(string path, LoadDependencyFileHandler callback)
        {
            if (string.IsNullOrEmpty(path))
            {
                if (callback != null)
                    callback.Invoke(false, "路径为空"); ;
                return;
            }
            if (!File.Exists(path))
            {
                if (callback != null)
                    callback.Invoke(false, "文件不存在"); ;
                return;
            }
            Log("test:_requestRemain = " + _requestRemain);
            // Normalizing lets the same file, given in different forms, map to one key, and a file
            // already loaded succeeds at once without being reread.
            var relative = PathUtils.UnifiedPath(path); 
            if (_depFileDic.ContainsKey(relative))
            {
                if (callback != null)
                    callback.Invoke(true, null);
                return;
            }
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    if (fs.Length <= 0)
                    {
                        if (callback != null)
                            callback.Invoke(false, "文件长度=0"); ;
                        return;
                    }
                    IABDepDataReader reader = null;
                    FileInfo info = new FileInfo(path);
                    var folderName = info.Directory.FullName;
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // The file must start with the characters A, B, D; a fourth character T
                        // picks AssetBundleDataReader, any other picks
                        // AssetBundleDataBinaryReader.
                        if (br.ReadChar() == 'A' && br.ReadChar() == 'B' && br.ReadChar() == 'D')
                        {
                            if (br.ReadChar() == 'T')
                                reader = new AssetBundleDataReader(folderName);
                            else
                                reader = new AssetBundleDataBinaryReader(folderName);
                        }
                        else
                        {
                            if (callback != null)
                                callback.Invoke(false, "文件头错误"); ;
                            return;
                        }
                        // Rewinds so the chosen reader parses from the first byte, header
                        // included.
                        fs.Position = 0;
                        reader.Read(fs);
                        var m = new DependencyFile(reader.Map, reader.ShortToFullNameMap);
                        // A path already mapped, for example by another dependency file, is logged
                        // and skipped, so the first file loaded keeps that entry.
                        foreach (var item in m.Map)
                        {
                            if (_dependencyMap.Contains(item.Key))
                            {
                                LogError("已存在同路径的AssetBundleData，请检查工程的资源情况。其路径={0}", item.Key);
                                continue;
                            }
                            _dependencyMap.Add(item.Key, item.Value);
                        }
                        foreach (var item in m.ShortToFullNameMap)
                        {
                            if (_dependencyMap.ContainsShortName(item.Key))
                            {
                                LogError("已存在同名ShortName，请检查工程的资源情况，其名={0}", item.Key);
                                continue;
                            }
                            _dependencyMap.AddShortNameMap(item.Key, item.Value);
                        }
                        // Recorded only after both merges finish, so if they throw, the path stays
                        // unrecorded and a later call reads the file again.
                        _depFileDic.Add(relative, m);
                        if (callback != null)
                            callback.Invoke(true, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("LoadDependencyFile出错:path={0},ex={1}", path, ex.ToString());
                if (callback != null && !_depFileDic.ContainsKey(relative))
                    callback.Invoke(false, ex.Message);
            }
        }

        public void UnloadDependencyFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            path = PathUtils.UnifiedPath(path);
            DependencyFile f = null;
            // Removes every path and short name the stored file listed, then forgets the file;
            // unknown paths are ignored.
            if (_depFileDic.TryGetValue(path, out f))
            {
                foreach (var item in f.Map.Keys)
                {
                    _dependencyMap.Remove(item);
                }
                foreach (var item in f.ShortToFullNameMap.Keys)
                {
                    _dependencyMap.RemoveShortName(item);
                }
                f.Clear();
                _depFileDic.Remove(path);
            }
        }
        /// <summary>
        /// Free request slots: RequestLoadBundle queues a loader when this is zero, its completion
        /// handler adds one back, and RemoveAll resets it to MAX_REQUEST.
        /// </summary>
        private int _requestRemain = MAX_REQUEST;
        private const int MAX_REQUEST = 1;
        AssetBundelManagerMono _mono;
        ABDependencyMap _dependencyMap;
        /// <summary>
        /// Set by any Load that must wait for a loader, cleared by OnLoadRequestCompleted once no
        /// loader is running or pending; while set, the periodic sweep does nothing.
        /// </summary>
        public bool IsCurrentLoading { get; private set; }

        Coroutine _checkUnusedCoroutine;
        private IEnumerator CheckUnused()
        {
            while (true)
            {
                yield return new WaitForSeconds(5.0f);
                UnloadUnusedBundle(false, false);
            }
        }

        /// <summary>
        /// Starts queued loaders in the order RequestLoadBundle enqueued them, for as long as a
        /// slot is free.
        /// </summary>
        private void CheckRequestList()
        {
            while (_requestRemain > 0 && _requestQueue.Count > 0)
            {
                var l = _requestQueue.Dequeue();
                LoadBundle(l);
            }
        }

        private void LoadBundle(AssetBundleLoader loader)
        {
            // A loader that has already finished is skipped.
            if (!loader.IsComplete)
            {
                _requestRemain = Math.Max(_requestRemain - 1, 0);
                loader.LoadBundle();
            }
        }

        /// <summary>
        /// Handler for loads started through RequestLoadBundle: returns the slot, records the
        /// bundle under its unified name and unsubscribes itself, so a cached loader reused later
        /// does not report here twice.
        /// </summary>
        void OnLoadRequestCompleted(BLResult result)
        {
            _requestRemain++;
            _currentLoadQueue.Remove(result.Loader);
            _loadedAssetBundle[PathUtils.UnifiedPath(result.Loader.BundleName)] = result.Loader.BundleInfo;
            result.Loader.LoadCompleted -= OnLoadRequestCompleted;
            //请求队列中的bundle加载完成
            if (_currentLoadQueue.Count == 0 && _nonCompleteLoaderSet.Count == 0)
            {
                IsCurrentLoading = false;
            }
            else
            {
                CheckRequestList();
            }
        }

        /// <summary>
        /// Handler attached by Load; recording the bundle lets later Load calls for that path be
        /// served straight from _loadedAssetBundle. Load takes no request slot, so none is given
        /// back here.
        /// </summary>
        void OnLoadCompleted(BLResult result)
        {
            result.Loader.LoadCompleted -= OnLoadCompleted;
            _currentLoadQueue.Remove(result.Loader);
            _loadedAssetBundle[PathUtils.UnifiedPath(result.Loader.BundleName)] = result.Loader.BundleInfo;
        }

        private void RemoveBundleInfo(AssetBundleInfo abi)
        {
            abi.Dispose();
            _loadedAssetBundle.Remove(PathUtils.UnifiedPath( abi.BundleName));
        }

        private AssetBundleLoader CreateLoader(AssetBundleData data)
        {
            // Every bundle gets a MobileAssetBundleLoader, whatever the platform.
            return new MobileAssetBundleLoader(data);
        }

        /// <summary>
        /// Calls Load on every loader now in the current queue, including those added by earlier
        /// calls.
        /// </summary>
        private void StartLoad()
        {
            if (_nonCompleteLoaderSet.Count > 0)
            {
                _currentLoadQueue.AddRange(_nonCompleteLoaderSet);
                _nonCompleteLoaderSet.Clear();
                for (int i = 0; i < _currentLoadQueue.Count; i++)
                {
                    _currentLoadQueue[i].Load();
                }
            }
        }
        #region 加载资源
        /// <summary>
        /// Returns the cached loader for the unified path, or builds and caches one from the
        /// dependency map; a path in no loaded dependency file gives null, so its dependency file
        /// must be loaded first.
        /// </summary>
        internal AssetBundleLoader CreateLoader(string path)
        {
            path = PathUtils.UnifiedPath(path);
            AssetBundleLoader loader = null;
            if (_loaderCache.ContainsKey(path))
            {
                loader = _loaderCache[path];
            }
            else
            {
                AssetBundleData data = _dependencyMap.GetAssetBundleInfo(path);
                if (data == null)
                {
                    LogError("[BundleManager]:dep.all中不存在该路径,path={0}", path);
                    return null;
                }
                loader = CreateLoader(data);
                _loaderCache[path] = loader;
            }
            return loader;
        }

        public string GetAssetBundleFullName(string shortFileName)
        {
            return _dependencyMap.GetFullName(shortFileName);
        }

        public void Load(string path, LoadAssetCompleteHandler handler)
        {
            AssetBundleLoader loader = CreateLoader(path);
            if (loader == null)
            {
                handler.Invoke(null);
                return;
            }
            path = PathUtils.UnifiedPath(path);
            // Hit only when a loaded bundle's unified BundleName equals the unified requested
            // path.
            if (_loadedAssetBundle.ContainsKey(path))
            {
                var newAB = _loadedAssetBundle[path];
                if (handler != null)
                {
                    var asset = newAB.MainObject;
                    // GameObjects are cloned, so callers never change the bundle's prefab; the
                    // clone is renamed because Instantiate appends a clone suffix. Other asset
                    // types are returned shared.
                    if (asset is GameObject)
                    {
                        var szAssetName = asset.name;
                        Object go = UnityEngine.Object.Instantiate(asset);
                        go.name = szAssetName;
                        asset = go;
                    }
                    handler(asset);
                }
            }
            else
            {
                if (handler != null)
                    loader.OnComplete += handler;
                loader.LoadCompleted += OnLoadCompleted;
                IsCurrentLoading = true;
                // Only loaders not yet Loaded go into the pending set, which also ignores a loader
                // requested twice.
                if (loader.State < LoadState.STATE_COMPLETED)
                {
                    _nonCompleteLoaderSet.Add(loader);
                }
                StartLoad();
                return;
            }
        }

        /// <summary>
        /// A null asset marks the task Failed; for an already loaded bundle the task is complete
        /// before it is returned.
        /// </summary>
        public ITask<Object> Load(string path)
        {
            var task = new AsyncTask<Object>();
            Load(path, info=>
            {
                task.Status = info == null ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
                task.Result = info;
            });
            return task;
        }

        #endregion
        #region 卸载资源
        /// <summary>
        /// Clears queued work, resets the slot count, disposes every loaded bundle info and empties
        /// the loader cache, so the next Load of any path builds a new loader.
        /// </summary>
        public void RemoveAll()
        {
            _currentLoadQueue.Clear();
            _requestQueue.Clear();
            _requestRemain = MAX_REQUEST;
            foreach (var info in _loadedAssetBundle.Values)
            {
                info.Dispose();
            }
            _loadedAssetBundle.Clear();
            _loaderCache.Clear();
        }

        /// <summary>
        /// Linear scan comparing the stored BundleName exactly, without unifying key, so callers
        /// must pass the name in the form the bundle info holds.
        /// </summary>
        public AssetBundleInfo GetBundleInfo(string key)
        {
            foreach (var item in _loadedAssetBundle)
            {
                var bundle = item.Value;
                if(bundle.BundleName == key)
                {
                    return bundle;
                }
            }
            return null;
        }
        /// <summary>
        /// Subscribes the completion handler first, then starts the loader at once or queues it
        /// when no slot is free.
        /// </summary>
        internal void RequestLoadBundle(AssetBundleLoader loader)
        {
            loader.LoadCompleted += OnLoadRequestCompleted;
            if (_requestRemain == 0)
            {
                _requestQueue.Enqueue(loader);
            }
            else
            {
                LoadBundle(loader);
            }
        }

        /// <summary>
        /// 在调用之前确保相关的引用都解除
        /// </summary>
        /// <param name="waitFrame">等待一帧后再卸载</param>
        public void ForceUnloadUnusedBundle(bool waitFrame = true)
        {
            // Waiting a frame lets objects destroyed this frame run OnDestroy and release their
            // bundles before the sweep.
            if (waitFrame)
                StartCoroutine(WaitFrames(1,()=> {
                    UnloadUnusedBundle(true, true);
                }));
            else
                UnloadUnusedBundle(true, true);
        }

        /// <summary>
        /// A count of zero runs the action at once; otherwise each yield waits one frame.
        /// </summary>
        private IEnumerator WaitFrames(int frameCount, Action action)
        {
            if (frameCount == 0)
            {
                action();
                yield break;
            }
            for (int i = 0; i < frameCount; ++i)
            {
                yield return 1;
            }
            action();
        }

        /// <summary>
        /// Works on a copy of the keys so entries can be removed while looping; after a removal, i
        /// steps back so the element shifted into that slot is checked. Passes repeat until one
        /// removes nothing, a load begins or the limit is hit. The routine limit is 20: with 25
        /// unused bundles, 20 go now and 5 on the sweep five seconds later. A forced sweep starts
        /// even while loading, but a load in progress still ends the loop.
        /// </summary>
        private void UnloadUnusedBundle(bool force = false, bool noUnloadLimit = false)
        {
            if (IsCurrentLoading && !force)
                return;
            List<string> list = new List<string>(_loadedAssetBundle.Keys);
            bool b = false;
            int limit = 20;
            if (noUnloadLimit)
                limit = 9999999;
            int count = 0;
            do
            {
                b = false;
                for (int i = 0; i < list.Count; i++)
                {
                    if (IsCurrentLoading)
                        break;
                    if (count >= limit)
                        break;
                    string key = list[i];
                    var abi = _loadedAssetBundle[key];
                    if (abi.IsUnused)
                    {
                        b = true;
                        count++;
                        RemoveBundleInfo(abi);
                        --i;
                        list.Remove(key);
                    }
                }
            } while (b && !IsCurrentLoading && count < limit);
            // Only the forced, unlimited sweep also asks Unity to free unreferenced assets and
            // runs a garbage collection.
            if (force)
            {
                //强制掉所有可能没有卸载掉的资源
                if (noUnloadLimit)
                {
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the bundle found by exact name without checking IsUnused.
        /// </summary>
        public void RemoveBundle(string key)
        {
            var bundle = GetBundleInfo(key);
            if (bundle != null)
            {
                RemoveBundleInfo(bundle);
            }
        }

        internal Coroutine StartCoroutine(IEnumerator routine)
        {
            return _mono.StartCoroutine(routine);
        }
        
        internal static Cyvezo.Common.Logger Logger
        {
            get
            {
                return s_Instance.m_logger;
            }
        }

        /// <summary>
        /// Empty component used as the host for this manager's coroutines.
        /// </summary>
        public class AssetBundelManagerMono : MonoBehaviour
        {

        }
      }
}
