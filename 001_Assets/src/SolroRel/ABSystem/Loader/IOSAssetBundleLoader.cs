/*
 * Adds no behavior to MobileAssetBundleLoader; the constructor only forwards data.
 */
using UnityEngine;

namespace SolroRel.ABSystem.Loader
{
    public class IOSAssetBundleLoader : MobileAssetBundleLoader
    {
        public IOSAssetBundleLoader(AssetBundleData data) : base(data)
        {
        }
    }
}
