/*
 * Copies the resources built into the app (srcDir, usually under StreamingAssets) to the writable
 * folder dstDir once per version. srcDir/fileListName is a file list (CSV, no header,
 * "relative/path,md5"); each listed file is copied to dstDir/path and checked against its md5, except
 * ".zip" files, which are copied to TempDirectory, checked, and unpacked into dstDir. Finally the tag
 * file dstDir/builtin_copied.tag is written holding the version; while that tag holds the same
 * version, Start finishes at once without copying. The work runs on a worker thread (logs go to the
 * main thread); the task's state code is a State, its error code an Error, its message names the
 * failing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolroRel.Core;
using SolroRel.Updater.Model;
using SolroRel.Security;
using Cyvezo.Common;

namespace SolroRel.Updater
{
    public class BuiltinAssetsCopy
    {
        public enum State : short
        {
            CheckExistTag = 0,
            ReadFileList,
            DoCopy,
            Unzip,
            CreateTag
        }

        public enum Error : short
        {
            Ok = 0,
            ExistTagReadError,
            FileListReadError,
            FileCopyError,
            UnzipError,
            CreateTagError
        }

        public const string TAG_FILE_NAME = "builtin_copied.tag";

        private string _srcDir;
        private string _fileListName;
        private string _dstDir;
        private string _version;
        private Logger _logger;
        private IUnzipFactory _unzipFactory = new UnzipFactory();

        public BuiltinAssetsCopy(string srcDir, string fileListName, string dstDir, string version, Logger logger)
        {
            _srcDir = srcDir;
            _fileListName = fileListName;
            _dstDir = dstDir;
            _version = version;
            _logger = logger;
            TempDirectory = Path.Combine(UnityEngine.Application.temporaryCachePath, "builtin_assets_copy");
        }

        /// <summary>
        /// 压缩包先复制到这里再解压，完成后删除
        /// </summary>
        public string TempDirectory { get; set; }

        public ITask Start()
        {
            var task = new AsyncTask("BuiltinAssetsCopy");
            Loom.RunAsync(() => Run(task));
            return task;
        }

        private void Run(AsyncTask task)
        {
            task.SetState((short)State.CheckExistTag);
            string tagFile = Path.Combine(_dstDir, TAG_FILE_NAME);
            try
            {
                if (File.Exists(tagFile) && File.ReadAllText(tagFile).Trim() == _version)
                {
                    Log("内置资源已拷贝过,version={0}", _version);
                    task.Success();
                    return;
                }
            }
            catch (Exception ex)
            {
                Fail(task, Error.ExistTagReadError, tagFile, ex);
                return;
            }

            task.SetState((short)State.ReadFileList);
            string fileListPath = Path.Combine(_srcDir, _fileListName);
            var fileList = new FileListFile(fileListPath);
            try
            {
                fileList.ReadCsv(fileListPath, 0);
            }
            catch (Exception ex)
            {
                Fail(task, Error.FileListReadError, fileListPath, ex);
                return;
            }

            task.SetState((short)State.DoCopy);
            var zips = new List<string>();
            int total = fileList.Count, done = 0;
            foreach (var entry in fileList.Entris)
            {
                bool unzip = _unzipFactory.NeedUnzip(entry.path);
                string dst = Path.Combine(unzip ? TempDirectory : _dstDir, entry.path);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(dst));
                    File.Copy(Path.Combine(_srcDir, entry.path), dst, true);
                    if (!string.IsNullOrEmpty(entry.checksum) && !string.Equals(MD5.GetMD5HashFromFile(dst), entry.checksum, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("md5校验失败");
                    }
                }
                catch (Exception ex)
                {
                    Fail(task, Error.FileCopyError, entry.path, ex);
                    return;
                }
                if (unzip)
                {
                    zips.Add(dst);
                    ++total;
                }
                task.Progress = (float)++done / total;
            }

            task.SetState((short)State.Unzip);
            foreach (var zip in zips)
            {
                try
                {
                    _unzipFactory.Create(zip).Unzip(zip, _dstDir);
                }
                catch (Exception ex)
                {
                    Fail(task, Error.UnzipError, Path.GetFileName(zip), ex);
                    return;
                }
                task.Progress = (float)++done / total;
            }

            task.SetState((short)State.CreateTag);
            try
            {
                Directory.CreateDirectory(_dstDir);
                File.WriteAllText(tagFile, _version);
            }
            catch (Exception ex)
            {
                Fail(task, Error.CreateTagError, tagFile, ex);
                return;
            }
            try
            {
                if (zips.Count > 0 && Directory.Exists(TempDirectory))
                {
                    Directory.Delete(TempDirectory, true);
                }
            }
            catch (Exception ex)
            {
                Log("删除临时文件夹失败:{0},ex={1}", TempDirectory, ex.Message);
            }
            Log("内置资源拷贝完成:{0}个文件,{1}个压缩包,version={2}", fileList.Count, zips.Count, _version);
            task.Success();
        }

        private void Fail(AsyncTask task, Error error, string file, Exception ex)
        {
            task.Fail((short)error, string.Format("{0}:{1}", file, ex.Message));
            var logger = _logger;
            Loom.RunOnMainThread(() =>
            {
                if (logger != null)
                    logger.PrintError("BuiltinAssetsCopy错误:{0},{1}", error, ex.ToString());
                else
                    CyvezoDebug.LogError("BuiltinAssetsCopy错误:{0},{1}", error, ex.ToString());
            });
        }

        /// <summary>
        /// 日志在主线程输出
        /// </summary>
        private void Log(string format, params object[] args)
        {
            var logger = _logger;
            Loom.RunOnMainThread(() =>
            {
                if (logger != null)
                    logger.PrintInfo(format, args);
                else
                    CyvezoDebug.Log(format, args);
            });
        }
    }
}
