/*
 * Test bootstrap for a 2D scene. onAwake starts logging, gives the shared AssetLoader its asset
 * logger, initialises it and sets Asset.Map to the family path info. onDestroy destroys the
 * AssetLoader and PlatformSettings singletons before base teardown runs.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Sys.Assets;
using Common.Assets;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay.Test
{
    class Scene2DTest : MainThread
    {
        public Scene2DTest()
        {
        }

        protected override void onAwake()
        {
            base.onAwake();

            Debugs.Log.Init();

            var loader = Singleton<AssetLoader>.Instance;
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);

            Asset.Map = AssetPathInfo.FamilyInfo;

            var s = new PlatformSettings();
        }

        protected override void onDestroy()
        {
            // Both singletons are destroyed before base.onDestroy, so the base teardown runs after
            // they are gone.
            Singleton<AssetLoader>.DestroyInstance();
            Singleton<Cyvezo.Common.Platform.PlatformSettings>.DestroyInstance();
            base.onDestroy();
        }

        protected override void onStart()
        {
            base.onStart();
        }

        protected override void onUpdate()
        {
        }

        private void OnGUI()
        {
        }
    }
}
