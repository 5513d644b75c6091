/*
 * Describes a resource by name and family, and loads packed bundles on demand. Asset builds its
 * path from a static family map, and that map must be assigned through Map before any Asset is
 * constructed. AssetBundleCache is a static table of loaded bundles keyed by bundle name, each
 * with a use counter, and Init must run before Find, Add or Clear. AssetBundleRoot reads a
 * manifest in Init, maps asset names to a bundle and an in-bundle name, and in LoadAsset opens the
 * owning bundle's dependencies and then the owning bundle. It reuses any bundle found in the cache
 * and unloads only the bundles it opened itself once the object is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FileUtils = Cyvezo.Common.Utils.FileUtils;

namespace Common.Assets {
    /// <summary>
    /// 一种资源，该对象保存一个资源的各种信息。
    /// 主要信息：资源名，资源家族，是否为长期保存项
    /// </summary>
    public class Asset {
        /// <summary>
        /// Shared by every Asset; while it is null, or lacks the requested family, the constructor
        /// throws when it indexes it.
        /// </summary>
        private static Dictionary<Common.Assets.AssetFamily, AssetFamilyPathInfo> s_map;

        private Common.Assets.AssetFamily m_family;
        /// <summary>
        /// The constructor never sets this, so it holds the default Locale value until SetLocale is
        /// called.
        /// </summary>
        private Cyvezo.Common.Locale m_locale;
        private string m_name;
        private string m_path;
        private bool m_persistent;

        private AssetFamilyPathInfo m_familyPathInfo;
        private string m_fileName;

        public Asset(string name, Common.Assets.AssetFamily family, bool persistent = false) {
            m_name = name;
            // Keeps only the last path segment, so a name "ui/button" gives FileName "button"
            // while Name stays "ui/button".
            m_fileName = System.IO.Path.GetFileName(name);
            m_family = family;
            m_persistent = persistent;
            m_familyPathInfo = s_map[family];
            // The name fills placeholder {0} of the family's format string; a format
            // "Textures/{0}.png" with name "ui/button" gives "Textures/ui/button.png".
            m_path = string.Format(m_familyPathInfo.format, name);
        }

        public static Dictionary<Common.Assets.AssetFamily, AssetFamilyPathInfo> Map {
            get { return s_map; }
            set { s_map = value; }
        }

        public string GetEditorDirectory() {
            return m_familyPathInfo.sourceDir;
        }

        public string[] GetExtensions() {
            return m_familyPathInfo.exts;
        }

        public Common.Assets.AssetFamily Family {
            get {
                return m_family;
            }
        }

        public Cyvezo.Common.Locale GetLocale() {
            return m_locale;
        }

        public void SetLocale(Cyvezo.Common.Locale locale) {
            m_locale = locale;
        }

        public string Name {
            get {
                return m_name;
            }
        }

        public string FileName {
            get {
                return m_fileName;
            }
        }

        public string Path {
            get {
                return m_path;
            }
        }


        /// <summary>
        /// Works from the stored m_path and the locale argument only; the locale set through
        /// SetLocale plays no part here.
        /// </summary>
        public string GetPath(Cyvezo.Common.Locale locale) {
            return FileUtils.MakeLocalizedPathFromSourcePath(locale, m_path);
        }

        /// <summary>
        /// 是否为长久的。
        /// </summary>
        public bool IsPersistent {
            get {
                return m_persistent;
            }
        }
    }

    /// <summary>
    /// 该类主要作用与封装AssetBundle的缓存系统，方便AssetManager与BundleRoot对一个Bundle的获取。
    /// </summary>
    class AssetBundleCache {
        public class CachedBundle {
            private string m_name;
            private AssetBundle m_assetBundle;
            private long m_createdTimestamp;
            private long m_lastRequestTimestamp;
            private bool m_persistent;
            /// <summary>
            /// Starts at 1 for the request that created the entry, rises by one per BeUsed and is
            /// zeroed by Unload.
            /// </summary>
            private int m_counter; //其他人每请求一次，就加1

            public CachedBundle(string name, AssetBundle bundle) {
                m_name = name;
                m_assetBundle = bundle;
                m_counter = 1;
                m_createdTimestamp = Cyvezo.Common.Utils.TimeUtils.BinaryStamp();
                // Both stamps are equal at creation; BeUsed changes only the counter.
                m_lastRequestTimestamp = m_createdTimestamp;
            }

            /// <summary>
            /// 该bundle自身的名称
            /// </summary>
            public string Name {
                get {
                    return m_name;
                }
            }

            /// <summary>
            /// 被缓存的AssetBundle实体
            /// </summary>
            public AssetBundle Bundle {
                get {
                    return m_assetBundle;
                }
            }

            /// <summary>
            /// 该AssetBundle被使用。
            /// </summary>
            public void BeUsed() {
                m_counter += 1;
            }

            public void Unload() {
                if (m_assetBundle != null) {
                    // Passing false releases the bundle's data but keeps objects already loaded
                    // from it alive; nulling the field makes a second Unload call do nothing.
                    m_assetBundle.Unload(false);
                    m_assetBundle = null;
                }
                m_counter = 0;
            }
        }

        static List<string> s_persistentBundles;
        /// <summary>
        /// Keyed by bundle name as written by the manifest; null until Init, so every static method
        /// below needs Init to have run first.
        /// </summary>
        static Dictionary<string, CachedBundle> s_cacheTable;

        public AssetBundleCache() {
        }

        public static void Init() {
            s_persistentBundles = new List<string>();
            s_cacheTable = new Dictionary<string, CachedBundle>();
        }

        public static void Uninit() {

        }

        /// <summary>
        /// 查找目标AssetBundle缓存，如果没找到则返回null
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static CachedBundle Find(string name) {
            CachedBundle bundle = null;
            // TryGetValue leaves bundle null on a miss, which is what Find returns then.
            s_cacheTable.TryGetValue(name, out bundle);
            return bundle;
        }

        public static void ClearAll() {

        }

        /// <summary>
        /// 加入新的AssetBundle缓存
        /// </summary>
        /// <param name="bundleName">Asset的bundleName属性。</param>
        /// <param name="bundle"></param>
        public static void Add(string bundleName, AssetBundle bundle) {
            // A duplicate name is logged and ignored; the existing entry and its counter stay, and
            // the bundle passed in is not cached.
            if (s_cacheTable.ContainsKey(bundleName)) {
                Cyvezo.Common.CyvezoDebug.LogWarning("已经存在名为 {0} 的AssetBundle缓存，无法Add",bundleName);
                return;
            }

            CachedBundle cb = new CachedBundle(bundleName,bundle);
            s_cacheTable.Add(bundleName, cb);
        }

        /// <summary>
        /// 清除目标AssetBundle的缓存，如果目标缓存不存在，则没有效果。
        /// </summary>
        /// <param name="bundleName">Asset的bundleName属性。</param>
        /// <returns></returns>
        public static void Clear(string bundleName) {
            
            CachedBundle item = null;
            if (s_cacheTable.TryGetValue(bundleName,out item)) {
                // Unloads the bundle before dropping the entry so the AssetBundle is released
                // rather than just forgotten; an unknown name does nothing.
                item.Unload();
                s_cacheTable.Remove(bundleName);

            }
        }
    }

    /// <summary>
    /// 对由AssetBundle制作的依赖来进行加载
    /// </summary>
    public class AssetBundleRoot {
        private string m_path;
        private string m_manifestFileName;
        private AssetBundleManifest m_manifest;

        private Dictionary<string, Common.Assets.AssetMapper> m_assetToBundleMap;


        public AssetBundleRoot(string path, string manifestFileName) {
            m_path = path;
            m_manifestFileName = manifestFileName;
            m_assetToBundleMap = new Dictionary<string, AssetMapper>();
        }

        /// <summary>
        /// 该函数主要用来加载AssetBundleManifest
        /// </summary>
        /// <returns></returns>
        public bool Init() {

            //加载manifest
            string file_path = System.IO.Path.Combine(m_path, m_manifestFileName);
            // The manifest bundle is opened only to read its AssetBundleManifest object, then
            // unloaded with false so that object stays usable.
            AssetBundle bundle = AssetBundle.CreateFromFile(file_path);
            if (bundle != null) {
                m_manifest = bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
                bundle.Unload(false);
            }

            // Null here means the file did not open or held no manifest object; LoadAsset
            // dereferences m_manifest, so it needs Init to have returned true.
            if (m_manifest == null) {
                Cyvezo.Common.CyvezoDebug.LogError("AssetBundleManifest加载失败：file_path= {0}",file_path);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询功能
        /// </summary>
        public AssetBundleManifest Manifest {
            get {
                return m_manifest;
            }
        }

        /// <summary>
        /// 增加一条AssetBundle信息
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="assetBundlePath"></param>
        /// <param name="assetNameInBundle"></param>
        public void AddMap(string assetName, string assetBundlePath, string assetNameInBundle) {
            // The first mapping for a name wins; later ones are logged and dropped until RemoveMap
            // or ClearMap frees the name.
            if (m_assetToBundleMap.ContainsKey(assetName)) {
                Cyvezo.Common.CyvezoDebug.LogWarning("AssetBundleRoot {0} 已经存在asset {1} 的映射，无法再添加", m_manifestFileName, assetName);
                return;
            }
            m_assetToBundleMap.Add(assetName, new AssetMapper() {
                assetName = assetName,
                bundlePath = assetBundlePath, assetNameInBundle = assetNameInBundle
            });
        }

        /// <summary>
        /// 移除一条映射信息
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public bool RemoveMap(string assetName) {
            return m_assetToBundleMap.Remove(assetName);
        }

        /// <summary>
        /// 请空该映射表中的所有映射信息
        /// </summary>
        public void ClearMap() {
            m_assetToBundleMap.Clear();
        }

        /// <summary>
        /// 是否包含相应资源
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public bool ContainsAsset(string assetName) {
            return m_assetToBundleMap.ContainsKey(assetName);
        }


        /// <summary>
        /// 从该根AssetBundle中获取名为assetName的资源对象
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public UnityEngine.Object LoadAsset(string assetName) {
            AssetMapper map = null;
            // An unmapped name returns null before any bundle is touched.
            if (!m_assetToBundleMap.TryGetValue(assetName, out map)) {
                return null;
            }

                  
            //通过manifest得到本体bundle的所有依赖
            AssetBundleCache.CachedBundle cb = null;
            // GetAllDependencies gives the full dependency chain of the owning bundle, not just
            // its direct ones. Example: "chars/hero" depends on "shared/tex" (cached) and
            // "shared/mat" (not cached), so dpBundles ends as [null, matBundle].
            string[] dependencies = m_manifest.GetAllDependencies(map.bundlePath);
            AssetBundle[] dpBundles = new AssetBundle[dependencies.Length];
            for (int i = 0; i < dependencies.Length; i++) {
                cb = AssetBundleCache.Find(dependencies[i]);
                if (cb != null) {
                    cb.BeUsed();
                    // A cached dependency is counted as used and left open; a null slot marks a
                    // bundle this call must not unload.
                    dpBundles[i] = null;
                } else {

                    //加载该AssetBundle
                    string bundleFilePath = System.IO.Path.Combine(m_path, dependencies[i]);
                    AssetBundle bundle = AssetBundle.CreateFromFile(bundleFilePath);
                    if (bundle == null) {
                        Cyvezo.Common.CyvezoDebug.LogError("AssetBundleRoot {0} 对资源 {1} 进行创建依赖项 {2} 时，该依赖项创建失败。",
                            m_manifestFileName, assetName, dependencies[i]);
                        UnloadDependencies(dpBundles);
                        return null;
                    }
                    // Only bundles opened by this call are recorded, so the cleanup loop unloads
                    // exactly those.
                    dpBundles[i] = bundle;
                }
            }

            //加载本体bundle
            AssetBundle tbundle = null;
            // cb is reused here and afterwards tells whether the owning bundle came from the
            // cache, which decides the unload below.
            cb = AssetBundleCache.Find(map.bundlePath);
            if (cb != null) {
                cb.BeUsed();
                tbundle = cb.Bundle;
            }else {
                // Opened only after all dependencies are loaded, so references into them can
                // resolve when the asset is read.
                tbundle = AssetBundle.CreateFromFile(System.IO.Path.Combine(m_path, map.bundlePath));
            }
            if (tbundle == null) {
                Cyvezo.Common.CyvezoDebug.LogError("AssetBundleRoot {0} 对资源 {1} 进行创建本体资源 {2} 时，该本体AssetBundle创建失败。", 
                    m_manifestFileName, assetName, map.bundlePath);
                UnloadDependencies(dpBundles);
                return null;
            }

            // Loads by the in-bundle name from the mapping, which can differ from the public asset
            // name used as the map key.
            UnityEngine.Object asset = tbundle.LoadAsset(map.assetNameInBundle);
            //在获得资源UnityEngine.Object对象后，将加载的AssetBundle释放掉
            if (cb == null) {
                // Only a bundle this call opened is unloaded; a cached owning bundle stays loaded
                // for later requests.
                tbundle.Unload(false);
            }

            //释放加载的依赖bundle
            // Dependencies are unloaded only after the asset is loaded, and with false, so the
            // returned object keeps what it references; cached dependencies are skipped because
            // their slots are null.
            UnloadDependencies(dpBundles);

            return asset;
        }

        private static void UnloadDependencies(AssetBundle[] dpBundles) {
            for (int i = 0; i < dpBundles.Length; i++) {
                if (dpBundles[i] != null) {
                    dpBundles[i].Unload(false);
                }
            }
        }
    }
}
