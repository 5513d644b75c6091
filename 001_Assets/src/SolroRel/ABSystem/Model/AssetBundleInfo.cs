/*
 * A bundle loaded by AssetBundleManager with its main asset. Owners (such as GameObjectTracker)
 * retain it while they use it; it is unused once every owner has released it or been destroyed.
 * Dispose unloads the bundle with all assets loaded from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroRel.ABSystem.Model
{
    public class AssetBundleInfo
    {
        private AssetBundle _bundle;
        private List<object> _owners = new List<object>();

        public AssetBundleInfo(string bundleName, AssetBundle bundle, Object mainObject)
        {
            BundleName = bundleName;
            _bundle = bundle;
            MainObject = mainObject;
        }

        public string BundleName { get; private set; }

        public Object MainObject { get; private set; }

        public bool IsUnused
        {
            get
            {
                // A destroyed engine object compares equal to null.
                _owners.RemoveAll(owner => owner == null || (owner is Object && (Object)owner == null));
                return _owners.Count == 0;
            }
        }

        public void Retain(object owner)
        {
            if (!_owners.Contains(owner))
                _owners.Add(owner);
        }

        public void Release(object owner)
        {
            _owners.Remove(owner);
        }

        public void Dispose()
        {
            _owners.Clear();
            if (_bundle != null)
            {
                _bundle.Unload(true);
                _bundle = null;
            }
            MainObject = null;
        }
    }
}
