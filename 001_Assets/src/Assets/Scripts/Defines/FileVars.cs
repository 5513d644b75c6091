/*
 * Folders and files of the app. The app's resources ship in <StreamingAssets>/app/ (file_list.bytes
 * names the files copied to the persistent folder at the first start) and live in the persistent
 * folder's root, beside res/products/ where the products are downloaded. Paths are computed on each
 * use, so they follow the engine's folders.
 */
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Defines
{
    public static class FileVars
    {
        public static string StreamingAssetsPath { get { return Application.streamingAssetsPath; } }

        public static string PersistentDataPath { get { return Application.persistentDataPath; } }

        public static string TempDir { get { return Application.temporaryCachePath; } }

        /// <summary>
        /// 随app发布的资源(内置资源)所在目录
        /// </summary>
        public static string AppResPath_StreamingAssets { get { return Path.Combine(StreamingAssetsPath, "app"); } }

        /// <summary>
        /// app资源的可写目录：内置资源拷贝到此，app更新也作用于此
        /// </summary>
        public static string AppResPath_Persistent { get { return PersistentDataPath; } }

        public static string AppResInfoFile_Persistent { get { return Path.Combine(AppResPath_Persistent, "resinfo.bytes"); } }

        public static string GetClientConfigPath()
        {
            return Path.Combine(StreamingAssetsPath, "client.config");
        }

        public static string GetLogConfigFilePath()
        {
            return Path.Combine(StreamingAssetsPath, "log.config");
        }

        /// <summary>
        /// The bundle file of an asset path: "<path>.ab" (dep.all lists it under that name).
        /// </summary>
        public static string GetBundleName(string path)
        {
            return path + ".ab";
        }

        public static string GetDbfRootPath()
        {
            return Path.Combine(PersistentDataPath, "dbf");
        }

        /// <summary>
        /// AR play packages: in the persistent folder, or in the built-in resources when persistent is false.
        /// </summary>
        public static string GetPackageRootPath(bool persistent)
        {
            return Path.Combine(persistent ? AppResPath_Persistent : AppResPath_StreamingAssets, "packages");
        }
    }
}
