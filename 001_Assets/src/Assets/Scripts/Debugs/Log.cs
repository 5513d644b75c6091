using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Assets.Scripts.Debugs
{
    /// <summary>
    /// Static registry of one named logger per app area, configured from a sectioned settings file
    /// where each section name selects a logger.
    /// </summary>
    public class Log
    {
        #region Log对象
        private static Cyvezo.Common.Logger m_application;
        private static Cyvezo.Common.Logger m_assets;
        private static Cyvezo.Common.Logger m_configFile;
        private static Cyvezo.Common.Logger m_deviceEmulation;
        private static Cyvezo.Common.Logger m_reset;
        private static Cyvezo.Common.Logger m_loadingScreen;
        private static Cyvezo.Common.Logger m_mainUIModule;
        private static Cyvezo.Common.Logger m_sound;
        private static Cyvezo.Common.Logger m_social;
        private static Cyvezo.Common.Logger m_net;
        private static Cyvezo.Common.Logger m_packages;
        private static Cyvezo.Common.Logger m_tutorial;
        private static Cyvezo.Common.Logger m_onlineConfigs;
        private static Cyvezo.Common.Logger m_ar;
        private static Cyvezo.Common.Logger m_game;
        private static Cyvezo.Common.Logger m_downloader;
        private static Cyvezo.Common.Logger _operationMgr;
        private static Cyvezo.Common.Logger m_product;

        private static Dictionary<string, Cyvezo.Common.Logger> m_Dic = new Dictionary<string, Cyvezo.Common.Logger>();

        /// <summary>
        /// Each logger is created here and registered under the same name it was constructed with;
        /// adding a logger means both a field here and a dictionary entry, or it will neither
        /// receive the screen debugger nor be configurable from file. A duplicate name would make
        /// Dictionary.Add throw and fail the whole type initializer.
        /// </summary>
        static Log()
        {
            m_application = new Cyvezo.Common.Logger("Application");
            m_Dic.Add("Application", m_application);

            m_assets = new Cyvezo.Common.Logger("Assets");
            m_Dic.Add("Assets", m_assets);

            m_configFile = new Cyvezo.Common.Logger("ConfigFile");
            m_Dic.Add("ConfigFile", m_configFile);

            m_deviceEmulation = new Cyvezo.Common.Logger("DeviceEmulation");
            m_Dic.Add("DeviceEmulation", m_deviceEmulation);

            m_reset = new Cyvezo.Common.Logger("Reset");
            m_Dic.Add("Reset", m_reset);

            m_loadingScreen = new Cyvezo.Common.Logger("LoadingScreen");
            m_Dic.Add("LoadingScreen", m_loadingScreen);

            m_mainUIModule = new Cyvezo.Common.Logger("MainUIModule");
            m_Dic.Add("MainUIModule", m_mainUIModule);

            m_sound = new Cyvezo.Common.Logger("Sound");
            m_Dic.Add("Sound", m_sound);

            m_social = new Cyvezo.Common.Logger("Social");
            m_Dic.Add("Social", m_social);

            m_net = new Cyvezo.Common.Logger("Net");
            m_Dic.Add("Net", m_net);

            m_packages = new Cyvezo.Common.Logger("Packages");
            m_Dic.Add("Packages", m_packages);

            // The registered key is spelled "Tutoial", so the config file section must use this
            // same spelling or the tutorial logger is never configured.
            m_tutorial = new Cyvezo.Common.Logger("Tutoial");
            m_Dic.Add("Tutoial", m_tutorial);

            m_onlineConfigs = new Cyvezo.Common.Logger("OnlineConfigs");
            m_Dic.Add("OnlineConfigs", m_onlineConfigs);

            m_ar = new Cyvezo.Common.Logger("AR");
            m_Dic.Add("AR", m_ar);

            m_game = new Cyvezo.Common.Logger("Game");
            m_Dic.Add("Game", m_game);

            m_product = new Cyvezo.Common.Logger("ProductMgr");
            m_Dic.Add("ProductMgr", m_product);

            m_downloader = new Cyvezo.Common.Logger("Downloader");
            m_Dic.Add("Downloader", m_downloader);

            _operationMgr = new Cyvezo.Common.Logger("OperationMgr");
            m_Dic.Add("OperationMgr", _operationMgr);
        }

        public static Cyvezo.Common.Logger Application
        {
            get { return m_application; }
        }

        public static Cyvezo.Common.Logger Assets
        {
            get { return m_assets; }
        }

        public static Cyvezo.Common.Logger ConfigFile
        {
            get { return m_configFile; }
        }

        public static Cyvezo.Common.Logger DeviceEmulation
        {
            get { return m_deviceEmulation; }
        }

        public static Cyvezo.Common.Logger Reset
        {
            get { return m_reset; }
        }

        public static Cyvezo.Common.Logger LoadingScreen
        {
            get { return m_loadingScreen; }
        }

        public static Cyvezo.Common.Logger MainUIModule
        {
            get { return m_mainUIModule; }
        }

        public static Cyvezo.Common.Logger Sound
        {
            get { return m_sound; }
        }

        public static Cyvezo.Common.Logger Social
        {
            get { return m_social; }
        }

        public static Cyvezo.Common.Logger Net
        {
            get { return m_net; }
        }

        public static Cyvezo.Common.Logger Packages
        {
            get { return m_packages; }
        }

        public static Cyvezo.Common.Logger Tutoial
        {
            get { return m_tutorial; }
        }

        public static Cyvezo.Common.Logger OnlineConfigs
        {
            get { return m_onlineConfigs; }
        }

        public static Cyvezo.Common.Logger AR
        {
            get { return m_ar; }
        }

        public static Cyvezo.Common.Logger Game
        {
            get { return m_game; }
        }

        public static Cyvezo.Common.Logger Downloader
        {
            get { return m_downloader; }
        }

        public static Cyvezo.Common.Logger Product
        {
            get { return m_product; }
        }

        public static Cyvezo.Common.Logger OperationMgr
        {
            get { return _operationMgr; }
        }
        #endregion

        /// <summary>
        /// Must be called once at startup; configuration is applied only when the load callback
        /// fires, so logs written before that use default settings.
        /// </summary>
        public static void Init()
        {
            Load();
        }

        /// <summary>
        /// Applies to every registered logger, including ones whose config sets screenPrinting off.
        /// </summary>
        public static void SetScreenDebugger(Cyvezo.Common.Debug.IScreenDebugger debugger)
        {
            foreach (var logger in m_Dic.Values)
            {
                logger.SetScreenDebugger(debugger);
            }
        }

        /// <summary>
        /// 从配置文件加载配置
        /// </summary>
        private static void Load()
        {
            // m_file is assigned before LightLoad starts because LoadConfig reads the field, not
            // the callback argument.
            string path = global::Assets.Scripts.Defines.FileVars.GetLogConfigFilePath();
            m_file = new Cyvezo.Common.Files.ConfigFile(path);
            ConfigFile.PrintInfo("日志配置文件位置: {0}", path);
            m_file.LightLoad(path, LoadCallback);
        }

        static Cyvezo.Common.Files.ConfigFile m_file;

        /// <summary>
        /// On failure the loggers keep whatever defaults they were constructed with.
        /// </summary>
        private static void LoadCallback(Cyvezo.Common.Files.ConfigFile file, bool success)
        {
            if (!success)
            {
                ConfigFile.PrintError("日志的配置文件读取失败");
                return;
            }
            ConfigFile.PrintInfo("日志的配置文件 读取成功");
            LoadConfig();
        }
        /// <summary>
        /// 具体加载日志的配置
        /// </summary>
        private static void LoadConfig()
        {
            var file = m_file;
            var list = file.GetLines();
            foreach (var line in list)
            {
                string sectionName = line.m_sectionName;
                string lineKey = line.m_lineKey;
                string value = line.m_value;
                // Lines outside any section carry no logger name and are ignored.
                if (string.IsNullOrEmpty(sectionName)) continue;
                Cyvezo.Common.Logger log;
                // The section name must match a key registered in the static constructor exactly,
                // since the dictionary uses the default case-sensitive comparer; an unknown or
                // differently cased section is warned about once per line and skipped.
                if (!m_Dic.TryGetValue(sectionName, out log))
                {
                    Cyvezo.Common.CyvezoDebug.LogWarning("日志配置文件path={0} 中存在section '{1}'，但在Log对象中未找到申明的Logger对象。", file.Path, sectionName);
                    continue;
                }
                // Settings are written into the object returned by GetInfo, so this only takes
                // effect if that object is the logger's live settings rather than a copy.
                var info = log.GetInfo();
                // Key names are matched case-insensitively; keys not listed below are silently
                // ignored, and a repeated key lets the later line win.
                if (lineKey.Equals("ConsolePrinting", StringComparison.OrdinalIgnoreCase))
                {
                    info.consolePrinting = Cyvezo.Common.GeneralUtils.ForceBool(value);
                }
                else if (lineKey.Equals("ScreenPrinting", StringComparison.OrdinalIgnoreCase))
                {
                    info.screenPrinting = Cyvezo.Common.GeneralUtils.ForceBool(value);
                }
                else if (lineKey.Equals("FilePrinting", StringComparison.OrdinalIgnoreCase))
                {
                    info.filePrinting = Cyvezo.Common.GeneralUtils.ForceBool(value);
                }
                else if (lineKey.Equals("MinLevel", StringComparison.OrdinalIgnoreCase))
                {
                    // A level name that does not parse leaves the current minLevel unchanged
                    // instead of aborting the rest of the file; only ArgumentException is
                    // swallowed, so other exceptions still propagate.
                    try
                    {
                        var level = Cyvezo.Common.Utils.EnumUtils.GetEnum<Cyvezo.Common.Debug.LogLevel>(value, StringComparison.OrdinalIgnoreCase);
                        info.minLevel = level;
                    }
                    catch (ArgumentException) { }
                }
                else if (lineKey.Equals("DefaultLevel", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        var level = Cyvezo.Common.Utils.EnumUtils.GetEnum<Cyvezo.Common.Debug.LogLevel>(value, StringComparison.OrdinalIgnoreCase);
                        info.defaultLevel = level;
                    }
                    catch (ArgumentException) { }
                }
                else if (lineKey.Equals("Verbose", StringComparison.OrdinalIgnoreCase))
                {
                    info.verbose = Cyvezo.Common.GeneralUtils.ForceBool(value);
                }
            }
        }
    }
}
