/*
 * Sets up logging on awake and sends it to the on-screen debugger when one exists. It then
 * initializes the asset loader with the asset logger and installs the asset path map. After that
 * it logs Unity's streaming, persistent and data paths, plus the client config path and DBF root
 * path from FileVars. The two callbacks handle a config file load and a package DBF load. Each
 * logs an error on failure and returns; on success one logs the locale and the other logs success.
 */
using UnityEngine;
using Common;
using Cyvezo.Common;
using Cyvezo.Common.Files;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Debugs;
using Common.Assets;
using Assets.Scripts.Sys.Assets;
using Assets.Scripts.Defines;

namespace Assets.Scripts.Test
{
    public class TestFilePath : MainThread
    {
        private ARPlayPackageResDbf m_pacakgeDbf;

        protected override void onAwake()
        {
            base.onAwake();
            // 日志debug
            Debugs.Log.Init();
            // Checks HasInstance first, so the screen debugger is attached only when one already
            // exists.
            if(ScreenDebugger.HasInstance)
            {
                Debugs.Log.SetScreenDebugger(ScreenDebugger.Instance);
            }

            // assetLoader初始化
            AssetLoader loader = AssetLoader.Instance;
            // The logger is set before Init, so the loader already has its logger when it is
            // initialized.
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);

            // pathInfo初始化
            Asset.Map = AssetPathInfo.FamilyInfo;
            Log("streamingAssetsPath={0}", Application.streamingAssetsPath);
            Log("persistentDataPath={0}", Application.persistentDataPath);

            string dataPath = Application.dataPath;
            Log("dataPath={0}", dataPath);

            string path = FileVars.GetClientConfigPath();
            Log("GetClientConfigPath={0}", path);

            Log("GetDbfRootPath={0}", FileVars.GetDbfRootPath());
        }

        /// <summary>
        /// On failure it logs and returns without touching file. On success it reads the
        /// Localization.Locale key, with string.Empty given as the default.
        /// </summary>
        private void LoadCallback(ConfigFile file, bool success, string err)
        {
            if (!success)
            {
                LogError("无法读取ClientConfigPath的configFile");
                return;
            }

            Log("成功加载文件");

            string locale = file.Get("Localization.Locale", string.Empty);
            Log(string.Format("读取的locale={0}", locale));
        }

        private void LoadDbfCallback(bool success, string err)
        {
            if(!success)
            {
                LogError("PackageDbf加载失败,error=" + err);
                return;
            }

            Log("PackageDbf 加载成功");
        }
    }

}
