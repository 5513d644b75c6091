/*
 * Provides stateless path and file helpers around System.IO. IsUrl decides whether FileReader
 * downloads a path or reads it from disk. The other helpers save bytes, switch the read-only
 * attribute and confirm the change, derive asset names and localized paths, and build nested
 * folders one level at a time. The name helper splits only on '/'; the localization helper and
 * CreatePath turn backslashes into '/' first. The boolean helpers turn missing files and exceptions
 * into false instead of throwing.
 */
using Cyvezo.Common.Files;
using UnityEngine;

namespace Cyvezo.Common.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Reads a file or URL through FileReader; the result's bytes stay readable only inside
        /// the callback.
        /// </summary>
        public static void Read(string path, System.Action<FileReadResult> callback, object userData)
        {
            FileReader.Read(path, (reader, success, ud) => callback(new FileReadResult(reader, success, ud)), userData);
        }

        /// <summary>
        /// WriteAllBytes creates or overwrites the file but needs the parent folder to exist
        /// already, which CreatePath can build.
        /// </summary>
        public static void SaveFile(byte[] bytes, string path)
        {
            // 备注：也可能引发异常System.UnauthorizedAccessException；
            //       在执行此操作之前，您必须确保拥有该文件的读/写权限；
            System.IO.File.WriteAllBytes(path, bytes);
        }

        public static string GameAssetPathToName(string path)
        {
            // Only '/' separates, so "Assets/UI/icon.png" gives "icon.png", a path ending in '/'
            // gives an empty string, and a backslash path comes back whole.
            int lastSlashIndex = path.LastIndexOf('/');
            if (lastSlashIndex < 0)
                return path;
            return path.Substring(lastSlashIndex + 1);
        }

        /// <summary>
        /// 设置文件可写标记
        /// </summary>
        /// <param name="path"></param>
        /// <param name="setWritable"></param>
        /// <returns></returns>
        public static bool SetFileWritableFlag(string path, bool setWritable)
        {
            bool bRet = false;
            if (!System.IO.File.Exists(path))
            {
                return false;
            }

            try
            {
                System.IO.FileAttributes oldAttributes = System.IO.File.GetAttributes(path);
                // Example: attributes ReadOnly|Archive with setWritable true become Archive; with
                // false, Normal becomes Normal|ReadOnly.
                System.IO.FileAttributes newAttributes = setWritable ? oldAttributes & ~System.IO.FileAttributes.ReadOnly : oldAttributes | System.IO.FileAttributes.ReadOnly;    // 取消或添加IO.FileAttributes.ReadOnly标记

                // On the MacOSX platform ID, making a file writable also adds Archive, and that
                // extra bit is part of both the no-change test and the later check.
                if (setWritable && System.Environment.OSVersion.Platform == System.PlatformID.MacOSX)
                {
                    newAttributes = newAttributes | System.IO.FileAttributes.Archive;
                }

                // Nothing to change counts as success without touching the file.
                if (newAttributes == oldAttributes)
                {
                    return true;
                }

                // 可能引发异常
                System.IO.File.SetAttributes(path, newAttributes);

                // Reading the attributes back confirms that the platform kept exactly the
                // requested set; any difference returns false.
                if (System.IO.File.GetAttributes(path) != newAttributes)
                {
                    return false;
                }
                bRet = true;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.Exception)
            {
            }
            // Reached with false whenever an exception was caught.
            return bRet;
        }

        /// <summary>
        /// 假定源文件在 "Assets/../directory/zh-CN/" 下，从完整路径推断出本地化路径；
        /// 此方法要求 zh-CN 目录作为原目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string MakeLocalizedPathFromSourcePath(Locale locale, string path)
        {
            string directory = System.IO.Path.GetDirectoryName(path).Replace("\\", "/");
            // 在目录名中剔除 zh-CN
            string file = System.IO.Path.GetFileName(path);
            // The last folder is dropped only when its name equals Locale.zhCN.ToString(); e.g.
            // "Assets/Text/<that name>/a.txt" becomes "Assets/Text/<locale>/a.txt", while any
            // other folder keeps its name and gets the locale folder added below it.
            int lastSlashIndex = directory.LastIndexOf("/");
            if (lastSlashIndex >= 0 && directory.Substring(lastSlashIndex + 1).Equals(Locale.zhCN.ToString()))
            {
                directory = directory.Remove(lastSlashIndex);
            }

            return string.Format("{0}/{1}/{2}", directory, locale, file);
        }

        /// <summary>
        /// 判断当前平台是否能访问操作系统的文件系统；
        /// </summary>
        /// <returns>true，可访问；false，不可访问。</returns>
        public static bool IsFileSystemAvailable()
        {
            var p = Application.platform;
            // Android and both web player targets report no file system; every other platform
            // reports one.
            if (p == RuntimePlatform.Android || p == RuntimePlatform.WindowsWebPlayer || p == RuntimePlatform.OSXWebPlayer)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 判断字符串是否为url格式；
        /// 注：本方法同时适用于相对路径、绝对路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true，url；false，file</returns>
        public static bool IsUrl(string path)
        {
            if (path.Contains("://"))
                return true;
            return false;
        }
        /// <summary>
        /// 判断向定路径是否为文件；
        /// 注：本方法同时适用于相对路径、绝对路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true，在指定路径找到了文件</returns>
        public static bool IsFile(string path)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
            return fileInfo.Exists;
        }
        /// <summary>
        /// 判断指定路径是否是一个目录；
        /// 注：本方法同时适用于相对路径、绝对路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true，在指定路径找到了目录</returns>
        public static bool IsDirectory(string path)
        {
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(path);
            return dir.Exists;
        }
        /// <summary>
        /// 按照给定路径创建目录；
        /// 注：
        /// 1、本方法同时适用于相对路径、绝对路径；
        /// 2、支持“多级”目录树的创建；
        /// 路径风格统一为 “/”。
        /// </summary>
        /// <param name="path"></param>
        public static void CreatePath(string path)
        {
            if (System.IO.Directory.Exists(path))
            {
                return;
            }
            string p = path.Replace("\\", "/");
            // A leading '/' yields an empty first segment, so the first prefix is the root "/",
            // which already exists.
            string[] folders = p.Split(new char[] { '/' });
            string c = "";
            for (int i = 0; i < folders.Length; i++)
            {
                c += folders[i];
                if (i != folders.Length - 1) c += "/";
                // Each growing prefix is created if missing, but any prefix with an extension is
                // skipped: "a/b/c.txt" creates "a/" and "a/b/" and never makes "c.txt" a folder,
                // and a folder name containing a dot is skipped the same way.
                if (System.IO.Path.HasExtension(c) == false && System.IO.Directory.Exists(c) == false)
                    System.IO.Directory.CreateDirectory(c);
            }
        }
    }
}
