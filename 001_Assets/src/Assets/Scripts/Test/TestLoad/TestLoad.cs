/*
 * Loads the dependency file from StreamingAssets at start. Only if that succeeds does it load one
 * prefab bundle through AssetBundleManager, and the loaded asset goes to an empty callback.
 * onAwake makes _assetPath absolute before onStart uses it in the nested callback.
 */
using SolroRel.ABSystem;
using System;
using UnityEngine;
using Common;
using Cyvezo.Common;
using Common.Assets;
using Assets.Scripts.Defines;
using System.IO;
using Assets.Scripts.Sys.Assets;
using Assets.Scripts.Logicals.ARplay;


namespace Assets.Scripts.Test.TestLoad
{
    class TestLoad : MonoAbstract
    {
        private string _path = "AssetBundles/dep.all";
        private string _assetPath = "AssetBundles/assets.unittest.new_folder.sphere.prefab.ab";
        /// <summary>
        /// Stays relative, because only _assetPath and _path are combined with streamingAssetsPath.
        /// </summary>
        private string _assetPath2 = "AssetBundles/assets.unittest.new_folder.sphere2.prefab.ab";
        static AssetBundleManager.LoadAssetCompleteHandler abn;
        protected override void onAwake()
        {
            base.onAwake();
            // For example, a streamingAssetsPath of "X" gives
            // "X/AssetBundles/assets.unittest.new_folder.sphere.prefab.ab".
            _assetPath = Path.Combine(Application.streamingAssetsPath, _assetPath);
        }

        protected override void onStart()
        {
            base.onStart();
            _path = Path.Combine(Application.streamingAssetsPath, _path);


            // The bundle load is nested in this callback, so it starts only after the dependency
            // file has loaded; on failure nothing is loaded.
            AssetBundleManager.Instance.LoadDependencyFile(_path, (bool success, string error) =>
            {
                if (!success)
                {
                    return;
                }

                AssetBundleManager.Instance.Load(_assetPath, (UnityEngine.Object asset) =>
                {
                });

            });
        }


    }
}
