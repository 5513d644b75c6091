/*
 * The app: mode, client version and build version (Version.Normal; a try build would be
 * Version.Try). Init (from the app entry, after ClientConfigs and the server address are set) loads
 * the options, then the base set-up (platform settings, locale, strings), the common string table
 * and the services the app needs. UnInit tears them down again so that a new start in the same
 * process (tests) begins afresh.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.UI;
using Cyvezo.Common;
using Cyvezo.NGUI;
using SolroRel.Net.HttpRpc;

namespace Assets.Scripts
{
    public class ApplicationMgr : ApplicationBase
    {
        public enum Version
        {
            Normal,
            // 试玩版：无需登录，所有产品可玩
            Try,
        }

        public static class Config
        {
            /// <summary>
            /// 是否检查app和产品的更新
            /// </summary>
            public static bool DoUpdateCheck = true;
        }

        private readonly Version m_version;

        public ApplicationMgr(ApplicationMode mode, int clientVersion, Version version) : base(mode, clientVersion)
        {
            m_version = version;
        }

        public static bool IsTryVersion()
        {
            var app = s_Instance as ApplicationMgr;
            return app != null && app.m_version == Version.Try;
        }

        protected override void OnInit(object param)
        {
            SetLogger(Debugs.Log.Application);
            // Localization.Init (base) reads the LOCALE option
            Singleton<Options>.Instance.SetLogger(Debugs.Log.Application);

            base.OnInit(param);
            StringVars.OnReset();

            Singleton<HttpRpcManager>.Instance.SetLogger(Debugs.Log.Net);
            Singleton<SolroRel.Core.Downloader>.Instance.SetLogger(Debugs.Log.Downloader);
            Singleton<SolroRel.Core.Downloader>.Instance.Init(new SolroRel.Downloader.MD5Checksum());
            // 更新操作的日志目录(须以路径分隔符结尾)
            SolroRel.Core.OperationMgr.RecordFolder = System.IO.Path.Combine(FileVars.PersistentDataPath, "operations") + "/";
            System.IO.Directory.CreateDirectory(SolroRel.Core.OperationMgr.RecordFolder);

            // The module's OnlineConfigs can be made once a process only, so it outlives UnInit.
            if (!Singleton<OnlineConfigModule>.HasInstance)
            {
                Singleton<OnlineConfigModule>.Instance.SetLogger(Debugs.Log.OnlineConfigs);
                Singleton<OnlineConfigModule>.Instance.Init();
            }
            Singleton<NetManager>.Instance.Init();

            Singleton<SoundManager>.Instance.Init();
            Singleton<PlayUISoundModule>.Instance.Init();
            Singleton<AlertModule>.Instance.Init();
            Singleton<SocialManager>.Instance.SetLogger(Debugs.Log.Social);
            Singleton<SocialManager>.Instance.Init();
            Singleton<TimeRestrictionModule>.Instance.SetEnable(true);

            RegisterGames();
            Log("ApplicationMgr 初始化完成: mode={0}, clientVersion={1}, version={2}", AppContext.Mode, ClientVersion, m_version);
        }

        private static bool s_gamesRegistered;

        /// <summary>
        /// 注册游戏(GameScene.RegGame)，每个游戏一行；注册表是静态的，一个进程只注册一次
        /// </summary>
        private void RegisterGames()
        {
            if (s_gamesRegistered)
                return;
            s_gamesRegistered = true;
            Logicals.Games.GameScene.RegGame<Logicals.Games.TestAR.TestARGame>("testAR", null);
            Logicals.Games.GameScene.RegGame<Logicals.Games.Sticker.StickerGame>("sticker", typeof(string), true);
            Logicals.Games.GameScene.RegGame<Logicals.Games.Paint.PaintGame>("paint", typeof(string), true);
            Logicals.Games.GameScene.RegGame<Logicals.Games.Game_Card.CardGame>("card", typeof(string), true);
            Logicals.Games.GameScene.RegGame<Logicals.Games.PapaDian.PapaDianGame>("papadian", typeof(string), true);
            Logicals.Games.GameScene.RegGame<Logicals.Games.CardToPaint.CardToPaintGame>("cardtopaint", typeof(string), true);
            Logicals.Games.GameScene.RegGame<Logicals.Games.Worldmap.WorldmapGame>("worldmap", typeof(string), true);
        }

        protected override void OnUnInit()
        {
            Singleton<TimeRestrictionModule>.DestroyInstance();
            Singleton<Logicals.Products.ProductManager>.DestroyInstance();
            Singleton<SceneMgr>.DestroyInstance();
            Singleton<AlertModule>.DestroyInstance();
            Singleton<SocialManager>.Instance.UnInit();
            Singleton<SocialManager>.DestroyInstance();
            Singleton<PlayUISoundModule>.DestroyInstance();
            Singleton<SoundManager>.DestroyInstance();
            Singleton<NetManager>.DestroyInstance();
            Singleton<Logicals.OnlineConfig.OnlineConfigs>.DestroyInstance();
            Singleton<SolroRel.ABSystem.AssetLoader2>.DestroyInstance();
            Singleton<SolroRel.Core.Downloader>.DestroyInstance();
            Singleton<HttpRpcManager>.DestroyInstance();
            Singleton<Strings>.DestroyInstance();
            Singleton<Cyvezo.Common.Platform.PlatformSettings>.DestroyInstance();
            Singleton<Options>.DestroyInstance();
            Singleton<LocalOptions>.DestroyInstance();
            Singleton<Logicals.ARplay.ARCamera>.DestroyInstance();
            Singleton<UI.LoadingPicModule>.DestroyInstance();
            base.OnUnInit();
        }

        protected override Cyvezo.Common.Platform.PlatformSettings CreatePlatformSettings()
        {
            return new Defines.PlatformSettings();
        }

        protected override Cyvezo.Common.Localization CreateLocalization()
        {
            return new Sys.Localization();
        }

        protected override IStringSource CreateStringSource()
        {
            return new StringVars();
        }
    }
}
