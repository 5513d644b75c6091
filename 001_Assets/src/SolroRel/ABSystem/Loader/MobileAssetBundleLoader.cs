/*
 * Loads a bundle from its file: Load first loads the bundle's dependencies through the manager's
 * loaders, then asks the manager for a request slot (RequestLoadBundle), which calls LoadBundle.
 * LoadBundle opens the file, loads the bundle's first asset as the main object and completes with
 * an AssetBundleInfo; a missing file, a failed dependency or an empty bundle completes with error 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroRel.ABSystem.Loader
{
    public class MobileAssetBundleLoader : AssetBundleLoader
    {
        private int _depsLeft;
        private bool _depFailed;

        public MobileAssetBundleLoader(AssetBundleData data) : base(data)
        {
        }

        public override void Load()
        {
            if (_state != LoadState.STATE_NONE)
                return;
            _state = LoadState.STATE_LOADING;

            var deps = new List<AssetBundleLoader>();
            if (_bundleData.dependencies != null)
            {
                foreach (var dep in _bundleData.dependencies)
                {
                    var loader = _bundleManager.CreateLoader(dep);
                    if (loader == null)
                    {
                        _depFailed = true;
                        continue;
                    }
                    if (loader.State == LoadState.STATE_ERROR)
                        _depFailed = true;
                    else if (loader.State != LoadState.STATE_COMPLETED)
                        deps.Add(loader);
                }
            }
            _depsLeft = deps.Count + 1;
            foreach (var loader in deps)
            {
                loader.LoadCompleted += OnDependencyCompleted;
                loader.Load();
            }
            OnDependencyCompleted(null);
        }

        private void OnDependencyCompleted(BLResult result)
        {
            if (result != null)
            {
                result.Loader.LoadCompleted -= OnDependencyCompleted;
                if (result.ErrorCode != 0)
                    _depFailed = true;
            }
            if (--_depsLeft > 0)
                return;
            if (_depFailed)
            {
                _state = LoadState.STATE_ERROR;
                Complete(1, "依赖的bundle加载失败:" + BundleName);
                return;
            }
            _bundleManager.RequestLoadBundle(this);
        }

        public override void LoadBundle()
        {
            Bundle = AssetBundle.LoadFromFile(BundleName);
            string[] names = Bundle != null ? Bundle.GetAllAssetNames() : null;
            if (names == null || names.Length == 0)
            {
                _state = LoadState.STATE_ERROR;
                Complete(1, "bundle加载失败:" + BundleName);
                return;
            }
            _bundleInfo = new SolroRel.ABSystem.Model.AssetBundleInfo(BundleName, Bundle, Bundle.LoadAsset(names[0]));
            _state = LoadState.STATE_COMPLETED;
            Complete();
        }
    }
}
