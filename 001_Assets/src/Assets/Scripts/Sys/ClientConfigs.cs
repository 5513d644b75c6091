/*
 * Singleton that loads the client settings file on init and answers key lookups, returning the
 * caller's default whenever no file is held.
 */
using Cyvezo.Common;
using Cyvezo.Common.Files;
using Assets.Scripts.Defines;
namespace Assets.Scripts.Sys
{
    public class ClientConfigs : Cyvezo.Common.Singleton<ClientConfigs>
    {
        private ConfigFile m_configFile;

        public ClientConfigs() { }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            string path = FileVars.GetClientConfigPath();
            m_configFile = new ConfigFile(path);
            // The load result goes only to LoadCallback, which just logs it; a failed read leaves
            // m_configFile set.
            m_configFile.LightLoad(path, this.LoadCallback);
        }

        protected override void OnUnInit()
        {
            m_configFile.Clear();
            // Nulled after clearing so Get returns defaults once uninitialized.
            m_configFile = null;

            base.OnUnInit();
        }

        private void LoadCallback(ConfigFile file, bool success)
        {
            if (success == false)
            {
                CyvezoDebug.LogError("Client配置文件读取失败");
                return;
            }

            CyvezoDebug.Log("Client配置文件读取成功");
        }

        public static string Get(string key, string defaultVal = "")
        {
            // Also true before OnInit has run.
            if (Instance.m_configFile == null)
            {
                return defaultVal;
            }

            return Instance.m_configFile.Get(key, defaultVal);
        }
    }
}
