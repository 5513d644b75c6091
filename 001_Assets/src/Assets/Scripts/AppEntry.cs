/*
 * The app's entry: the MainThread of the startup scene (kept across scenes). In Awake, before the
 * StartupScene wakes, it sets up logging, the asset loader and its path map, reads the client config
 * (server address and CDN of the game server) and creates and initialises the ApplicationMgr (public
 * mode, normal build). Quitting or destroying it tears the app down again.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Assets;
using Common.Assets;
using Cyvezo.Common;

namespace Assets.Scripts
{
    public class AppEntry : MainThread
    {
        protected override void onAwake()
        {
            base.onAwake();
            InitLogAndAssets();

            // 服务器地址须在首次RPC之前设置(协议的URL由它生成)
            Singleton<ClientConfigs>.Instance.Init();
            string domain = ClientConfigs.Get("Server.HttpRpcDomain", string.Empty);
            if (string.IsNullOrEmpty(domain))
                Debugs.Log.Application.PrintError("客户端配置文件中缺少服务器地址 Server.HttpRpcDomain");
            SystemVars.HttpRpcDomain = domain;
            SystemVars.CDN = ClientConfigs.Get("Server.CDN", SystemVars.HttpRpcDomain + "cdn/");
            Debugs.Log.Application.PrintInfo("服务器={0}, CDN={1}", SystemVars.HttpRpcDomain, SystemVars.CDN);

            new ApplicationMgr(ApplicationMode.PUBLIC, SystemVars.PUBLISH_CLIENT_VERSION, ApplicationMgr.Version.Normal).Init(null);
        }

        /// <summary>
        /// 日志与资源加载器的初始化(TestWebAPI也用)
        /// </summary>
        public static void InitLogAndAssets()
        {
            Debugs.Log.Init();
            if (MonoSingleton<ScreenDebugger>.HasInstance)
                Debugs.Log.SetScreenDebugger(MonoSingleton<ScreenDebugger>.Instance);

            //资源加载器初始化
            var loader = AssetLoader.Instance;
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);
            Asset.Map = AssetPathInfo.FamilyInfo;
        }

        protected override void onApplicationQuit()
        {
            // 先拆除(单例的退出处理需要MainThread)，再通知退出
            TearDown();
            base.onApplicationQuit();
        }

        protected override void onDestroy()
        {
            TearDown();
            base.onDestroy();
        }

        private void TearDown()
        {
            if (!Singleton<ApplicationBase>.HasInstance)
                return;
            Singleton<ApplicationBase>.DestroyInstance();
            Singleton<ClientConfigs>.DestroyInstance();
            Singleton<AssetLoader>.DestroyInstance();
        }
    }
}
