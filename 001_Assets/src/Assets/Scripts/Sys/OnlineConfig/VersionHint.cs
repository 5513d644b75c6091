/*
 * Reads per-platform update information from the online configuration and reports whether a newer
 * build exists. Init parses the configured JSON into Data; if the key is missing, the JSON yields
 * null or parsing throws, it falls back to build versions of 0. HasNewVersion, NewVersion and
 * Description use the iOS fields on an iOS player and the Android fields everywhere else,
 * including the editor. m_data is only created inside Init, so Init must run before any other
 * member is used.
 */
using System;

namespace Assets.Scripts.Sys.OnlineConfig
{
    /// <summary>
    /// 通过在线参数控制，提示客户端更新的功能
    /// </summary>
    public class VersionHint : OnlineConfigAbstract
    {
        Data m_data;

        public VersionHint(string configKey) : base(configKey)
        {
        }

        public void Init()
        {
            string json;
            if (!TryGet(out json))
            {
                DefaultValue();
                return;
            }

            Logger.PrintDebug("VersionHint.Init():值={0};",json);

            try
            {
                m_data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(json);
                if (m_data == null)
                {
                    DefaultValue();
                }
            }
            catch (Exception ex)
            {
                Logger.PrintError("VersionHint.Init() 从json转换错误:ex={0}", ex.ToString());
                DefaultValue();
            }

        }

        private void DefaultValue()
        {
            if (m_data == null)
            {
                m_data = new Data();
            }
            // Only the build numbers are set, so on a new Data the version text and description
            // stay null; with 0 for both platforms, HasNewVersion is false for any client version
            // of 0 or more.
            m_data.build_version_android = 0;
            m_data.build_version_ios = 0;
        }

        /// <summary>
        /// 是否有新版本
        /// </summary>
        /// <returns></returns>
        public bool HasNewVersion()
        {
            int clientVersion = Cyvezo.Common.AppContext.ClientVersion;
            // A configured build of 12 against client 11 gives true; an equal or lower number
            // gives false.
            return ServerVersion > clientVersion;
        }

        /// <summary>
        /// 新版本的文本
        /// </summary>
        public string NewVersion { get { return IsIOS ? m_data.v_ios : m_data.v_android; } }

        public string Description { get { return IsIOS ? m_data.desc_ios : m_data.desc_android; } }

        static bool IsIOS { get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer; } }

        int ServerVersion
        {
            get
            {
                return IsIOS ? m_data.build_version_ios : m_data.build_version_android;
            }
        }

        [Serializable]
        public class Data
        {
            public int build_version_android;

            public string v_android;

            public string desc_android;

            public int build_version_ios;

            public string v_ios;

            public string desc_ios;
        }
    }

}
