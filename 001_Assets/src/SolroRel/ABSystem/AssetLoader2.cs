/*
 * Loads a bundle and its dependencies without reference counting. Load finds the bundle's data in
 * a map filled from dependency files and queues a context for each dependency, depth first, before
 * the bundle itself. A coroutine started on MainThread drains that queue once per frame, creating
 * bundles in queue order, so dependencies are loaded before the requested bundle's asset is read.
 * Only contexts with a callback get their first asset loaded, with GameObjects having shaders
 * replaced and being cloned, after which the bundle is unloaded while keeping loaded objects. Bad
 * dependency-file input throws instead of being reported through a callback.
 */
using SolroRel.Core;
using SolroRel.ABSystem.Model;
using SolroRel.Utils;
using Newtonsoft.Json;
using Cyvezo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
namespace SolroRel.ABSystem
{
    public class AssetLoader2 : Singleton<AssetLoader2>
    {
        public delegate void OnDepFileLoaded(bool success);
        public delegate void OnLoadCompleted(UnityEngine.Object asset);
        #region Fields
        private Coroutine _coroutine;
        private ABDependencyMap _dependencyMap = new ABDependencyMap();
        private Dictionary<string, DependencyFile> _depFileDic = new Dictionary<string, DependencyFile>();
        /// <summary>
        /// Contexts waiting for the next coroutine pass, dependencies ahead of the bundle that
        /// needs them.
        /// </summary>
        private List<AssetBundleContext> _pendingList = new List<AssetBundleContext>();
        #endregion

        internal Cyvezo.Common.Logger Logger
        {
            get
            {
                return m_logger;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            // Stopped in OnDestroyInstance, so pending contexts are served only while the
            // singleton lives.
            _coroutine = MainThread.Instance.StartCoroutine(_LoadBundle());
        }

        protected override void OnDestroyInstance()
        {
            if (_coroutine != null)
            {
                MainThread.Instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
            base.OnDestroyInstance();
        }

        private IEnumerator _LoadBundle()
        {
            while (true)
            {
                // Count is re-read each step, so a context a callback adds during this pass is
                // handled before the list is cleared.
                for (int i = 0; i < _pendingList.Count; i++)
                {
                    AssetBundleContext context = _pendingList[i];
                    string path = context.Data.fullName;
                    // A missing file reports null to the callback, if any, and the loop moves on.
                    if (!File.Exists(path))
                    {
                        LogError("bundle加载失败,文件不存在,path={0}", path);
                        if (context.Callback != null)
                            context.Callback(null);
                        continue;
                    }
                    AssetBundle bundle = null;
                    bool notified = false;
                    try
                    {
                        bundle = AssetBundle.CreateFromFile(path);
                        if (bundle == null)
                        {
                            LogError("bundle加载失败,CreateFromFile返回的bundle=null,path={0}", path);
                            if (context.Callback != null)
                                context.Callback(null);
                            continue;
                        }
                        // Dependency contexts carry no callback, so their bundles are created and
                        // left loaded for the bundles queued after them.
                        if (context.Callback != null)
                        {
                            string[] names = bundle.GetAllAssetNames();
                            // Only the first asset name is loaded, so the requested asset is
                            // expected to come first in the bundle.
                            Object loaded = bundle.LoadAsset(names[0]);
                            Object ret = loaded;
                            if (loaded != null && (loaded is GameObject))
                            {
                                //将shader修正
                                DynamicShaders.ReplaceUnsupportShader(loaded as GameObject);
                                //克隆对象，防止与预加载对象冲突
                                ret = Object.Instantiate(loaded) as GameObject;
                            }
                            Log("bundle加载任务完成,asset={0},path={1}", ret != null ? ret.name : "null", path);
                            notified = true;
                            context.Callback(ret);
                            // Unload(false) frees the bundle's file data but keeps objects already
                            // loaded from it, including the clone passed to the callback.
                            bundle.Unload(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogError("LoadBundle Coroutine exception: targetbundle path={0}, ex={1}", path, ex.ToString());
                        if (bundle != null && context.Callback != null)
                            bundle.Unload(false);
                        if (!notified && context.Callback != null)
                            context.Callback(null);
                    }
                }
                _pendingList.Clear();
                yield return null;
            }
        }

        /// <summary>
        /// Recurses depth first, each dependency queueing its own dependencies before itself: if A
        /// depends on B and B on C, the list becomes C, B, A. Unknown dependency names are logged
        /// and skipped, and the bundle is still queued.
        /// </summary>
        private void LoadBundle(AssetBundleData data, OnLoadCompleted callback)
        {
            #region 先加载当前bundle的依赖项
            if (data.dependencies == null || data.dependencies.Length == 0)
            {
                Log("加载的bundle无依赖项,bundle={0}", data.name);
                _pendingList.Add(new AssetBundleContext(data, callback));
                return;
            }
            for (int i = 0; i < data.dependencies.Length; i++)
            {
                var bundleName = data.dependencies[i];
                AssetBundleData dependency = _dependencyMap.GetAssetBundleInfo(bundleName);
                if (dependency == null)
                {
                    LogError("加载bundle的依赖项错误，该依赖项无法找到对应的bundle data,bundle={0},依赖项={1}", data.name, bundleName);
                    continue;
                }
                if (_pendingList.Exists(c => c.Callback == null && c.Data.fullName == dependency.fullName))
                    continue;
                Log("加载bundle的依赖项,bundle={0}，依赖项={1}", data.name, dependency.name);
                LoadBundle(dependency, null);
            }
            _pendingList.Add(new AssetBundleContext(data, callback));
            #endregion
        }

        /// <summary>
        /// Same header check and merge as AssetBundleManager.LoadDependencyFile, but every failure
        /// throws, and loading a path already loaded is an error rather than a no-op.
        /// </summary>
        public void LoadDepFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                LogError("LoadDepFile:路径为空");
                throw new ArgumentNullException("path");
            }
            if (!File.Exists(path))
            {
                LogError("文件不存在");
                throw new FileNotFoundException("LoadDepFile() - 必须存在该文件", path);
            }
            var relative = PathUtils.UnifiedPath(path);
            if (_depFileDic.ContainsKey(relative))
            {
                throw new Exception("已存在该路径的depfile");
            }

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                if (fs.Length <= 0)
                {
                    throw new Exception("文件的长度太小");
                }
                IABDepDataReader reader = null;
                FileInfo info = new FileInfo(path);
                var folderName = info.Directory.FullName;
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // A, B, D then T selects AssetBundleDataReader; any other fourth character
                    // selects the binary reader.
                    if (br.ReadChar() == 'A' && br.ReadChar() == 'B' && br.ReadChar() == 'D')
                    {
                        if (br.ReadChar() == 'T')
                            reader = new AssetBundleDataReader(folderName);
                        else
                            reader = new AssetBundleDataBinaryReader(folderName);
                    }
                    else
                    {
                        LogError("LoadDepFile:文件头错误");
                        throw new Exception("文件头错误");
                    }
                    // Rewinds so the reader sees the whole file, header included.
                    fs.Position = 0;
                    reader.Read(fs);
                    var m = new DependencyFile(reader.Map, reader.ShortToFullNameMap);
                    // A path or short name already mapped by another file is logged and skipped,
                    // keeping the first file's entry.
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
                    _depFileDic.Add(relative, m);
                }
            }
        }

        /// <summary>
        /// Removes every path and short name the stored file listed, then forgets it; empty or
        /// unknown paths are ignored.
        /// </summary>
        public void UnloadDepFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            path = PathUtils.UnifiedPath(path);
            DependencyFile f = null;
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
        /// Both arguments are required; an unknown path calls back with null at once, otherwise the
        /// callback runs on a later coroutine pass.
        /// </summary>
        public void Load(string path, OnLoadCompleted callback)
        {
            if (path == null)
            {
                LogError("Load() - path to load is null");
                throw new ArgumentNullException("path", "path is null");
            }
            if (callback == null)
            {
                LogError("Load() - callback is null");
                throw new ArgumentNullException("callback", "callback is null");
            }
            AssetBundleData dependency = _dependencyMap.GetAssetBundleInfo(path);
            if (dependency == null)
            {
                LogError("Load() - can't find bundle data by path: {0}", path);
                callback(null);
                return;
            }
            Log("准备加载bundle, name={0}", dependency.name);
            LoadBundle(dependency, callback);
        }

        /// <summary>
        /// The task is created with the path; a null asset marks it Failed.
        /// </summary>
        public ITask<Object> Load(string path)
        {
            var task = new AsyncTask<Object>(path);
            Load(path, asset =>
            {
                task.Status = asset == null ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
                task.Result = asset;
            });
            return task;
        }

        public void BeginLoad()
        {
        }

        public void EndLoad()
        {
        }

        /// <summary>
        /// Nothing in this class tracks asset use, so this relies on Unity finding assets with no
        /// remaining references.
        /// </summary>
        public void ForceUnload()
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Pairs bundle data with the callback to run; a null callback marks a dependency that is
        /// only created.
        /// </summary>
        private class AssetBundleContext
        {
            public AssetBundleData Data;
            public OnLoadCompleted Callback;

            public AssetBundleContext(AssetBundleData data, OnLoadCompleted callback)
            {
                Data = data;
                Callback = callback;
            }
        }
    }
}
