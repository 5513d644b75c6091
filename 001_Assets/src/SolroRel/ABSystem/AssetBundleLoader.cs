/*
 * Base for loaders that fetch one asset bundle: subclasses override Load and LoadBundle, set
 * Bundle and the state, then call Complete. Complete always raises LoadCompleted with the full
 * result, then gives OnComplete handlers only the main asset (null on error, a fresh instance when
 * it is a GameObject) and clears them so they fire once.
 */
using SolroRel.ABSystem.Model;
using Cyvezo.Common;
using UnityEngine;

namespace SolroRel.ABSystem
{
    /// <summary>
    /// AssetBundleLoader
    /// </summary>
    public abstract class AssetBundleLoader
    {
        public delegate void OnLoadCompleted(BLResult reslut);

        protected AssetBundleManager _bundleManager;

        protected AssetBundleData _bundleData;

        protected AssetBundleInfo _bundleInfo;

        protected LoadState _state;

        public event AssetBundleManager.LoadAssetCompleteHandler OnComplete;

        public event AssetBundleLoader.OnLoadCompleted LoadCompleted;

        public AssetBundle Bundle { get; protected set; }

        public string BundleName
        {
            get { return _bundleData.fullName; }
        }

        public AssetBundleData BundleData
        {
            get { return _bundleData; }
        }

        public AssetBundleInfo BundleInfo
        {
            get { return _bundleInfo; }
        }

        public LoadState State
        {
            get { return _state; }
        }

        public AssetBundleLoader(AssetBundleData data)
        {
            // Every loader works against the same manager instance taken from Singleton.
            _bundleManager = Singleton<AssetBundleManager>.Instance;
            _bundleData = data;
        }

        public virtual void Load()
        {
        }

        public virtual void LoadBundle()
        {
        }

        /// <summary>
        /// 是否完成
        /// </summary>
        public virtual bool IsComplete
        {
            get
            {
                // Errors count as finished, so code polling IsComplete also stops on failure.
                return State == LoadState.STATE_ERROR || State == LoadState.STATE_COMPLETED;
            }
        }

        /// <summary>
        /// Error 0 means success, and msg defaults to null.
        /// </summary>
        protected void Complete(short error = 0, string msg = null)
        {
            Complete(new BLResult(error,msg,this));
        }

        protected virtual void Complete(BLResult result)
        {
            if (LoadCompleted != null)
            {
                LoadCompleted(result);
            }

            if (OnComplete != null)
            {
                if (result.ErrorCode != 0)
                {
                    OnComplete(null);
                }
                else
                {
                    // Reads the asset through result.Loader's BundleInfo, so both must be non-null
                    // on the success path.
                    Object obj = result.Loader.BundleInfo.MainObject;
                    if (obj != null && obj is GameObject)
                    {
                        // Cloning leaves the bundle's own object untouched, and the copy keeps the
                        // original name instead of the suffix Unity adds to clones.
                        Object cloneObject = Object.Instantiate(obj);
                        cloneObject.name = obj.name;
                        obj = cloneObject;
                    }
                    OnComplete(obj);
                }
                // LoadCompleted is not cleared here, so it is raised on every Complete call.
                OnComplete = null;
            }
        }
    }
}
