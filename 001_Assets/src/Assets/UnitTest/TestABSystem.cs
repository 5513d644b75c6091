/*
 * Test component that loads the asset bundle dependency file from streaming assets. Only after
 * that succeeds does it load one prefab bundle by name and log whether a result came back.
 */
using SolroRel.ABSystem;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.UnitTest
{
    class TestABSystem : MonoBehaviour
    {
        void Awake()
        {
            AssetBundleManager mgr = Singleton<AssetBundleManager>.Instance;
            string path = Application.streamingAssetsPath + "/AssetBundles/dep.all";
            mgr.LoadDependencyFile(path, (success, error) =>
            {
                if (!success)
                {
                    Debug.LogError("加载dep文件失败");
                    return;
                }
                // This request sits inside the dependency callback, so it runs only after the
                // dependency file has loaded. A null asset signals failure. Load takes the full path,
                // so the short name is looked up first.
                mgr.Load(mgr.GetAssetBundleFullName("assets._prefabs.tansuoka.animals.anglerfish.anglerfishresroot.prefab.ab"), (asset) =>
                {
                    if (asset == null)
                    {
                        Debug.Log("加载失败");
                    }
                    else
                    {
                        Debug.Log("加载完成");
                    }
                });

            });
        }
    }
}
