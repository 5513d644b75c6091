/*
 * Reads a remote JSON notice about the latest build and compares it with the running client.
 * OnDataUpdated replaces the stored Data on each update and falls back to defaults on a null
 * result or a parse error. HasNewVersion, NewVersion and Description then read the iOS or Android
 * fields of that Data, depending on the current platform.
 */
#region

using System;
using Assets.Scripts.Sys.OnlineConfig;
using Newtonsoft.Json;
using Cyvezo.Common;

#endregion

namespace Assets.Scripts.Logicals.OnlineConfig
{
    /// <summary>
    /// Remote notice of a newer version, sent as JSON matching Data. The iOS fields are read on
    /// iOS, the Android fields elsewhere.
    /// </summary>
    public class VersionHint : OnlineConfigAbstract
    {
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

        private Data m_data;

        public VersionHint(string configKey) : base(configKey)
        {
            DefaultValue();
        }

        protected override void OnDataUpdated(string newData)
        {
            string val = newData;

            Logger.PrintDebug("VersionHint.Init():值={0};", val);

            try
            {
                // A JSON "null" payload returns null rather than throwing, so defaults are
                // applied in that case.
                m_data = JsonConvert.DeserializeObject<Data>(newData);
                if (m_data == null)
                {
                    DefaultValue();
                }
            }
            catch (Exception ex)
            {
                Logger.PrintError("VersionHint.Init() 从json转换错误:ex={0}", ex.ToString());
                // On a parse error the previous Data object is kept and only its build numbers are
                // zeroed, so HasNewVersion turns false while the old version text and description
                // remain.
                DefaultValue();
            }
        }

        public bool HasNewVersion()
        {
            // This is true only when the server build number is strictly greater, e.g. server 105
            // against client 104; with the default of 0, no positive client version is reported as
            // outdated.
            int versionCode = Cyvezo.Common.AppContext.ClientVersion;
            return ServerVersion > versionCode;
        }

        public string NewVersion
        {
            get
            {
                return IsIOS ? m_data.v_ios : m_data.v_android;
            }
        }

        public string Description
        {
            get
            {
                return IsIOS ? m_data.desc_ios : m_data.desc_android;
            }
        }

        private int ServerVersion
        {
            get
            {
                return IsIOS ? m_data.build_version_ios : m_data.build_version_android;
            }
        }

        private static bool IsIOS
        {
            get
            {
                // Only the iOS player counts as iOS, so the editor reads the Android fields,
                // whereas ReviewLock treats the editor like iOS.
                return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer;
            }
        }

        private void DefaultValue()
        {
            if (m_data == null)
            {
                m_data = new Data();
            }
            m_data.build_version_android = 0;
            m_data.build_version_ios = 0;
        }
    }
}
