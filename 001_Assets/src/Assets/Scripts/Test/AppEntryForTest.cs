/*
 * Test entry point built on MainThread. onStart sets up logging, routes log output to a screen
 * debugger when one exists, initializes the asset loader and sets the asset path map, while
 * onDestroy destroys the platform-settings and asset-loader singletons before the base teardown.
 */
using Cyvezo.Common;
using UnityEngine;
using Common.Assets;
using Assets.Scripts.Defines;
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Assets;
using PlatformSettings = Cyvezo.Common.Platform.PlatformSettings;

namespace Assets.Scripts.Test
{
    public class AppEntryForTest : MainThread
    {
        protected override void onStart()
        {
            base.onStart();

            Debugs.Log.Init();
            // Checking HasInstance first means output goes to the screen debugger only when one
            // already exists.
            if (MonoSingleton<ScreenDebugger>.HasInstance)
                Debugs.Log.SetScreenDebugger(MonoSingleton<ScreenDebugger>.Instance);

            //资源加载器初始化
            var loader = AssetLoader.Instance;
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);

            // 平台的初始化
            Defines.PlatformSettings settings = new Defines.PlatformSettings();
            Asset.Map = AssetPathInfo.FamilyInfo;
        }

        protected override void onDestroy()
        {
            Singleton<PlatformSettings>.DestroyInstance();
            Singleton<AssetLoader>.DestroyInstance();

            base.onDestroy();
        }
    }
}
