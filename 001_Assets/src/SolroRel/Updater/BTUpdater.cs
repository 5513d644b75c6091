/*
 * Checks a server for a newer resource version over an RPC call and, if asked, downloads and
 * applies the update. CheckUpdate sends the client's version and stores the server's answer in
 * _state, _updateInfo, _serverVersion and _serverResDir. Update needs that answer to be US_UPDATE;
 * it then downloads a file list and the files it names into TempDirectory, unzips archives on
 * worker threads, compares the downloaded resinfo with the client's through the analyzer, and runs
 * the resulting file operations. It then checks again from the new version, so several updates can
 * run in a row until the server reports no change. Results reach the caller through an async task,
 * a callback, or both.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SolroRel.Core;
using SolroRel.Utils;
using SolroRel.Security;
using SolroRel.Operations;
using SolroRel.Net;
using SolroRel.Downloader.Model;
using SolroRel.Files;
using SolroRel.Updater.Model;
using SolroRel.Updater.Protocol;
using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;
using SolroRel.Net.SocketServer;

using Cyvezo.Common;

namespace SolroRel.Updater
{
    
    /// <summary>
    /// An instance keeps one pending check task and one pending update task in fields, so a new
    /// call replaces the task stored by an earlier one.
    /// </summary>
    public class BTUpdater
    {
        /// <summary>
        /// The values serve as task states passed to SetState and, except CHECK, as the ids of the
        /// progress blocks built in Update.
        /// </summary>
        public enum STATE : short
        {
            CHECK = 0,
            WAIT_FILE_LIST,//等待file列表资源下载
            DOWNLOADFILES,//等待资源文件（如果存在）下载
            UNZIP,
            ANALYZE,
            OPERATION,
        }
        
        #region UpdaterUpdateInnerAction
        private abstract class UpdateAction
        {
            public abstract void Do (BTUpdater updater);
        }
        #endregion

        /// <summary>
        /// Passed as the argument of Loom.RunAsync, so each worker-thread unzip gets its own
        /// unzipper, task and archive path.
        /// </summary>
        private class UnzipActionParam
        {
            public IUnzipper unzipper;
            public AsyncTask task;
            public string unzipFilePath;
        }

        #region 私有的相关变量

        /// <summary>
        /// These five block weights add up to 100: 10 + 60 + 5 + 5 + 20.
        /// </summary>
        private const int PROGRESS_WAITFILELIST = 10;
        private const int PROGRESS_DOWNLOADFILES = 60;//如果没有下载文件，特指等待下载完成，注意不是指下载进度
        private const int PROGRESS_UNZIP = 5;
        private const int PROGRESS_ANALYZE = 5;
        private const int PROGRESS_OPERATION = 20;//文件操作等

        private const string EDITOR_TMP_DIRECTORY = "Cache/";

        /// <summary>
        /// Saved directly under TempDirectory; GetFileListFilePath builds the full path for both
        /// the download and the read.
        /// </summary>
        private const string FILENAME_OF_FILES_TO_DOWNLOAD = "file_list.bytes";//需要下载的资源列表文件名

        private const string UNZIP_DIR_NAME = "unzipped_files";//临时文件下的解压文件夹

        /// <summary>
        /// Also restored by the FileDownloadRetryCount setter when it is given a negative value.
        /// </summary>
        private const int DEFAULT_DOWNLOAD_RETRY_COUNT = 3;
        
        private const string TEMPSTR = "updater_download";
        /// <summary>
        /// Set once by the static constructor to the Unity temporary cache path plus
        /// "/updater_download"; per-tag folders are created under it.
        /// </summary>
        private static string s_temp_rootdir;
        
        private int _counter = 0;

        /// <summary>
        /// Method id sent with every GetServerVersionRequest through _httpRpc.
        /// </summary>
        private short _rpcMethodId = 0;

        private ResInfoFile _clientResInfoFile = null;

        private IUpdateAnalyzer _analyzer = null;
        private IServerProxy _proxy = null;
        private IDownloader _downloader = null;
        
        private AsyncTask<UpdateResult> _updateTask = null;
        private AsyncTask<UpdateState> _checkUpdateTask = null;

        private UpdateCallback _updateCallback = null;
        private CheckUpdateCallback _checkUpdateCallback = null;
        
        private IHttpRpc _httpRpc = null;
        private IUnzipFactory _unzipFactory = null;
        
        /// <summary>
        /// The last status the server returned; the Update overloads start an update only when it
        /// equals US_UPDATE.
        /// </summary>
        private UpdateState _state = UpdateState.US_NOT_CHANGE;
        
        /// <summary>
        /// Folder part of the server's file list URI, ending in '/', prefixed to each relative
        /// entry path by GetFullUriForResFile.
        /// </summary>
        private string _serverResDir = null;
        
        private ResVersion _serverVersion = null;
        
        /// <summary>
        /// Set to true by either Update overload and not reset in this class; after that,
        /// CheckInternal reports errors through Fail instead of Fail_Check and finishes or
        /// continues the update instead of ending a check.
        /// </summary>
        private bool _sureToUpdate = false;

        private UpdateInfo _updateInfo = null;//更新信息用于处理下载等

        private int _fileDownloadRetryCount = DEFAULT_DOWNLOAD_RETRY_COUNT;
        
        private Progress _updateProgress = null;
        private Cyvezo.Common.Logger _logger = null;
        #endregion

        /// <summary>
        /// Any logger and analyzer passed in are used without null checks; only the unzip factory
        /// gets a default.
        /// </summary>
        public BTUpdater(string tag, ResInfoFile clientResInfoFile, short rpcMethodId, IUpdateAnalyzer analyzer, IHttpRpc rpcProxy, IDownloader downloader, IUnzipFactory unzipperFactory, Cyvezo.Common.Logger logger)
        {
            // With tag "abc" this is ".../updater_download/abc"; with a null or empty tag every
            // such updater shares the root folder.
            TempDirectory = !string.IsNullOrEmpty(tag) ? GetTempDir(tag) : s_temp_rootdir;
            Tag = tag;
            _clientResInfoFile = clientResInfoFile;
            _rpcMethodId = rpcMethodId;
            _analyzer = analyzer;
            _httpRpc = rpcProxy;
            _downloader = downloader;
            _unzipFactory = unzipperFactory;
            // A null factory is replaced with UnzipFactory, so later NeedUnzip and Create calls
            // have an object to run on.
            if(_unzipFactory == null)
            {
                _unzipFactory = new UnzipFactory();
            }
            _logger = logger;
            
            _state = UpdateState.US_NOT_CHANGE;
            
            // RpcData goes into every request as its data field, so it starts empty rather than
            // null.
            this.RpcData = string.Empty;
            InternalMode = false;
        }
        static BTUpdater()
        {
            // Runs before any instance or DEFAULT_TEMP_DIR access, so GetTempDir always has a root
            // to build on.
            s_temp_rootdir = string.Format("{0}/{1}", Get_TEMP_ROOTDIR(), TEMPSTR);
        }

        static string Get_TEMP_ROOTDIR()
        {
            return UnityEngine.Application.temporaryCachePath;
        }
        
        public static string DEFAULT_TEMP_DIR
        {
            get{return s_temp_rootdir;}
        }

        static string GetTempDir(string tag)
        {
            return string.Format("{0}/{1}", s_temp_rootdir, tag);
        }

        public bool InternalMode{get;set;}
        
        /// <summary>
        /// 下载资源的cdn地址，必须使用http协议，地址末尾一定要带/，http://ip:port/ 或 http://[0-9a-z\.]+(/)
        /// 可以是一个真正的cdn，也可以是http服务器提供的文件下载服务
        /// </summary>
        public string CDN{get;set;}

        /// <summary>
        /// 与服务器通讯的业务数据
        /// </summary>
        public string RpcData{get;set;}

        /// <summary>
        /// 失败重试次数，默认3次
        /// </summary>
        public int FileDownloadRetryCount
        {
            get{return _fileDownloadRetryCount;}
            // Zero is kept, which passes zero retries to the downloader; only negative values fall
            // back to the default of 3.
            set{
                    _fileDownloadRetryCount = value;
                    if(_fileDownloadRetryCount < 0)
                    {
                        _fileDownloadRetryCount = DEFAULT_DOWNLOAD_RETRY_COUNT;
                    }
                }
        }
        
        /// <summary>
        /// 标记，可用于appid等
        /// </summary>
        public string Tag{get;private set;}
        
        /// <summary>
        /// 更新成功的版本
        /// </summary>
        public ResVersion LatestVersion{get;private set;}

        /// <summary>
        /// 这个是临时文件夹，注意：
        /// 1> str = DEFAULT_TEMP_DIR/{Tag}
        /// 2> 这个文件夹在更新成功时会被删除
        /// 3> 如果不需要 <code>Tag</code>，请设置<code>TempDirectory</code>到这里
        /// 4> 设置<code>TempDirectory</code> 到任意目录，但注释3设定的目录是专用目录，所以请不要设置这个属性到Tag对应的目录下，会被自动删除的
        /// </summary>
        public string TempDirectory
        {
            get;set;
        }
        
        public UpdateInfo UpdateInfo { get{return _updateInfo;}}

        /// <summary>
        /// Absolute URLs pass through unchanged; a relative one gets CDN prepended, or is returned
        /// as is with an error logged when CDN is empty.
        /// </summary>
        string GetFullUri(string uri)
        {
            if(PathUtils.IsUrl(uri)) return uri;
            if(string.IsNullOrEmpty(CDN))
            {
                _logger.PrintError("BTUpdater.GetFullUri()错误：uri不是一个完整的uri，并且CDN为空，可能无法下载成功");
                return uri;
            }
            return CDN + uri;
        }
        
        /// <summary>
        /// Relative entries are first placed under the server's resource folder. Example: file list
        /// URI "v2/res/file_list.bytes" gives _serverResDir "v2/res/", so entry "a.zip" becomes CDN
        /// + "v2/res/a.zip".
        /// </summary>
        string GetFullUriForResFile(string uri)
        {
            if(PathUtils.IsUrl(uri)) return uri;
            uri = _serverResDir + uri;
            if(string.IsNullOrEmpty(CDN))
            {
                _logger.PrintError("BTUpdater.GetFullUriForResFile()错误：uri不是一个完整的uri，并且CDN为空，可能无法下载成功");
                return uri;
            }
            return CDN + uri;
        }
        
        /// <summary>
        /// Ends a check: fails and clears the check task, and queues the callback on the main
        /// thread with US_NOT_CHANGE and the error.
        /// </summary>
        void Fail_Check(UpdateError errorCode, string errorMsg)
        {
            if(_checkUpdateTask != null)
            {
                _checkUpdateTask.Fail((short)errorCode, errorMsg);
                _checkUpdateTask = null;
            }
            
            if(_checkUpdateCallback != null)
            {
                Loom.RunOnMainThread(()=>{
                    _checkUpdateCallback(this, UpdateState.US_NOT_CHANGE, errorCode);
                });
            }
        }
        /// <summary>
        /// Ends an update: fails and clears the update task, and queues the callback on the main
        /// thread with UR_FAILED.
        /// </summary>
        void Fail(UpdateError errorCode, string errorMsg)
        {
            if(_updateTask != null)
            {
                _updateTask.Fail((short)errorCode, errorMsg);
                _updateTask = null;
            }
            
            if(_updateCallback != null)
            {
                Loom.RunOnMainThread(()=>{
                    _updateCallback(this, UpdateResult.UR_FAILED, errorCode);
                });
            }
        }
        /// <summary>
        /// Copies the combined block progress to the update task; the callback-only path has no
        /// task, so nothing is copied there.
        /// </summary>
        void UpdateUpdateProgress()
        {
            if(_updateTask != null)
            {
                _updateTask.Progress = _updateProgress.Value;
            }
        }
        /// <summary>
        /// The success paths call the callback directly in the current context, while Fail and
        /// Fail_Check queue it to the main thread.
        /// </summary>
        void Success(bool updateFromAppstoreOptional = false)
        {
            UpdateResult result = (!updateFromAppstoreOptional) ? UpdateResult.UR_OK : UpdateResult.UR_UPDATE_FROM_STORE_OPTIONAL;
            if(_updateTask != null)
            {
                _updateTask.Success(result);
                _updateTask = null;
            }
            
            if(_updateCallback != null)
            {
                _updateCallback(this, result, UpdateError.Ok);
            }
        }
        void Success_Check()
        {
            if(_checkUpdateTask != null)
            {
                _checkUpdateTask.Success(_state);
                _checkUpdateTask = null;
            }
            
            if(_checkUpdateCallback != null)
            {
                _checkUpdateCallback(this,_state, UpdateError.Ok);
            }
        }
        
        /// <summary>
        /// Waits for a given task to stop pending; on failure it ends the update, otherwise it
        /// checks the server again from the client resinfo version.
        /// </summary>
        IEnumerator WaitForProcessBreakpoint(ITask task)
        {
            while(task.Status == TaskStatus.TS_PENDING)
            {
                yield return null;
            }
            if(task.Status == TaskStatus.TS_FAILED)
            {
                _logger.PrintError("Updater错误：WaitForProcessBreakpoint的任务返回FAIL,msg = {0}", task.Message);
                Fail(UpdateError.ProcessPreviousBreakPointError, task.Message);
                yield break;
            }
            CheckInternal(_clientResInfoFile.Version);
        }
        
        /// <summary>
        /// Coroutine started by DoUpdateAction. It reports download progress for the list file each
        /// frame, then reads and validates the list before handing it to WaitForFilesDownloaded.
        /// </summary>
        IEnumerator WaitForResListFile(ITask task)
        {
            while(task.Status == TaskStatus.TS_PENDING)
            {
                _updateProgress.UpdateBlockProgress((int)STATE.WAIT_FILE_LIST, task.Progress);
                UpdateUpdateProgress();
                yield return null;
            }
            
            if(task.Status != TaskStatus.TS_FINISHED)
            {
                _logger.PrintError("[BTUpdater]:下载资源列表文件错误:" + task.Message);
                Fail(UpdateError.ListFile_DownloadError, task.Message);
                yield break;
            }
            
            string downloadedResListFilePath = GetFileListFilePath();
            
            _logger.PrintInfo("[BTUpdater]:资源列表文件下载成功,path={0}", downloadedResListFilePath);
            
            // Any status other than finished, including failure, has already ended the update
            // above, so the file is expected to exist here.
            FileListFile remoteListFile = new FileListFile(downloadedResListFilePath);
            try
            {
                remoteListFile.ReadCsv(downloadedResListFilePath, 0);
            }
            catch(System.Exception ex)
            {
                _logger.PrintError("下载的资源列表文件读取错误：ex={0}", ex.ToString());
                Fail(UpdateError.ListFile_ReadError, null);
                yield break;
            }
            
            // Each entry path is checked before any download uses it; one path that resolves
            // outside TempDirectory ends the whole update with ListFile_ReadError.
            for(int i = 0 ; i < remoteListFile.Count ; ++i)
            {
                string entryPath = remoteListFile.Entris[i].path;
                if(!IsPathInsideTempDirectory(entryPath))
                {
                    _logger.PrintError("下载的资源列表文件包含临时文件夹之外的路径：path={0}", entryPath);
                    Fail(UpdateError.ListFile_ReadError, null);
                    yield break;
                }
            }
            
            //资源列表文件读取成功
            _updateProgress.FinishBlock((int)STATE.WAIT_FILE_LIST);
            UpdateUpdateProgress();
            _logger.PrintInfo("[BTUpdater]:资源列表文件读取成功，准备进行下载");
            
            // Started as a new coroutine, so this one ends here and the next stage takes the
            // validated list.
            Loom.StartCoroutine(WaitForFilesDownloaded(remoteListFile));
        }

        /// <summary>
        /// Runs the stages after the list: download, unzip, read resinfo, analyze, file operations,
        /// then a fresh check. Each failure calls Fail with its own error code and stops the
        /// coroutine.
        /// </summary>
        IEnumerator WaitForFilesDownloaded(FileListFile remoteListFile)
        {
            //注意，这里会把remoteListFile里的各文件绝对地址/下载地址/本地路径 换为下载到的绝对地址
            List<FileToDownload> filesToDownload = GetDownloadList(remoteListFile);
            
            if(_updateTask != null)
            {
                _updateTask.SetState((short)STATE.DOWNLOADFILES);
            }

            ITask downloadTask = null;
            
            // Only files missing from the temp folder or with a different MD5 are requested, so a
            // stopped update that is started again downloads only what it still lacks.
            if(filesToDownload != null && filesToDownload.Count > 0)
            {
                MultiTaskParam downloadTaskParam = new MultiTaskParam();
                downloadTaskParam.retryCount = _fileDownloadRetryCount;
                // Files are written to their temp paths and checked against the list's checksums
                // rather than taken from the downloader's cache.
                downloadTaskParam.tryUseCache = false;
                for(int i = 0 ; i < filesToDownload.Count ; ++i)
                {
                    var file = filesToDownload[i];
                    downloadTaskParam.tasks.Add(new TaskParam(){url = file.uri, checksum = file.checksum, pathToSave = file.fullName});
                }
                
                downloadTask = _downloader.Download(downloadTaskParam);
            }
            
            // When every file is already in place there is no task, and the download block is
            // simply marked finished.
            if(downloadTask != null)
            {
                while(downloadTask.Status == TaskStatus.TS_PENDING)
                {
                    _updateProgress.UpdateBlockProgress((int)STATE.DOWNLOADFILES, downloadTask.Progress);
                    UpdateUpdateProgress();
                    yield return null;
                }
                if(downloadTask.Status != TaskStatus.TS_FINISHED)
                {
                    _logger.PrintError("[BTUpdater]:资源文件下载错误:" + downloadTask.Message);
                    Fail(UpdateError.ResourceFileDownloadError, downloadTask.Message);
                    yield break;
                }
            }
            _updateProgress.FinishBlock((int)STATE.DOWNLOADFILES);
            UpdateUpdateProgress();
            
            _logger.PrintInfo("[BTUpdater]:下载完毕！准备进行解压操作");
            
            if(_updateTask != null)
            {
                _updateTask.SetState((short)STATE.UNZIP);
            }
            
            // All archives unpack into one shared folder under TempDirectory, which must also
            // receive the resinfo file read below.
            string unzipDestination = Path.Combine(TempDirectory, UNZIP_DIR_NAME);
            TaskWaiter unzipTaskWaiter = new TaskWaiter(false);
            
            PathUtils.CreatePath(unzipDestination);
            
            //多线程 去 解压 所有支持解压的压缩文件
            for(int i = 0 ; i < remoteListFile.Count ; ++i)
            {
                var file = remoteListFile.Entris[i];
                // Entry paths were changed to full temp paths by GetDownloadList, so the factory
                // and unzipper get the downloaded file on disk.
                if(!_unzipFactory.NeedUnzip(file.path))
                {
                    continue;
                }
                
                IUnzipper unzipper = _unzipFactory.Create(file.path);
                AsyncTask unzipTask = new AsyncTask();
                unzipTaskWaiter.AddTask(unzipTask);
                
                // Each archive is unpacked on a worker thread; the waiter below polls all tasks
                // from the coroutine every frame.
                Loom.RunAsync(
                    (actionParam) => 
                    {
                        var unzipParam = (actionParam as UnzipActionParam);
                        
                        try
                        {
                            unzipParam.unzipper.Unzip(unzipParam.unzipFilePath, unzipDestination);
                        }
                        catch(Exception ex)
                        {
                            // The error is logged and the task failed from the main thread, so one
                            // bad archive makes the waiter report failure.
                            Loom.RunOnMainThread(()=>{
                                _logger.PrintError("[BTUpdater]:解压文件失败:file={0},ex={1}", unzipParam.unzipFilePath, ex.ToString());
                                unzipParam.task.Fail(-1, null);
                            });
                            return;
                        }
                        // Success is set from the worker thread, right after the unzip returns.
                        unzipParam.task.Success();
                    },
                    new UnzipActionParam(){
                        unzipper = unzipper,
                        task = unzipTask,
                        unzipFilePath = file.path
                    }
                    );
            }
            
            //循环检查是否 解压完毕
            TaskStatus unzipTaskStatus;
            // Check() drives both the loop and the final status; any status other than finished
            // ends the update with UnzipError.
            while((unzipTaskStatus = unzipTaskWaiter.Check()) == TaskStatus.TS_PENDING)
            {
                _updateProgress.UpdateBlockProgress((int)STATE.UNZIP, unzipTaskWaiter.Progress);
                UpdateUpdateProgress();
                yield return null;
            }
            
            //解压错误的情况
            if(unzipTaskStatus != TaskStatus.TS_FINISHED)
            {
                _logger.PrintError("[BTUpdater]:资源解压任务失败！");
                Fail(UpdateError.UnzipError, string.Empty);
                yield break;
            }
            
            _updateProgress.FinishBlock((int)STATE.UNZIP);
            UpdateUpdateProgress();
            
            //解压任务全部ok
            _logger.PrintInfo("[BTUpdater]:解压完毕！读取resinfo文件");
            
            //一切顺利，开始分析
            //** 首先，读取下载之后的resInfo文件=*/
            ResInfoFile remoteResInfoFile = null;
            // The new resinfo is looked for in the unzip folder under the same file name as the
            // client's resinfo.
            string downloadedResInfoFilePath = Path.Combine(unzipDestination, _clientResInfoFile.FileName);
            remoteResInfoFile = new ResInfoFile(downloadedResInfoFilePath);
            try
            {
                remoteResInfoFile.ReadCsv(0);
            }
            catch(System.Exception ex)
            {
                _logger.PrintError("下载的资源描述文件读取错误：ex={0}", ex.ToString());
                Fail(UpdateError.ResInfoFile_ReadError, null);
                yield break;
            }
            
            _logger.PrintInfo("[BTUpdater]:下载的资源描述文件读取成功，准备进行分析");
            
            //** 然后进行分析操作，得到要进行的 文件操作 对象列表=*/
            if(_updateTask != null)
            {
                _updateTask.SetState((short)STATE.ANALYZE);
            }
            
            List<IOperation> operations = null;
            // The analyzer compares client and downloaded resinfo and returns the operations to
            // run; a false result ends the update before any file is changed.
            if(!_analyzer.AnalyzeResInfoFile(_clientResInfoFile, remoteResInfoFile, out operations))
            {
                _logger.PrintError("[BTUpdater]:分析操作失败");
                Fail(UpdateError.ResInfoFile_AnalyzeError, null);
                yield break;
            }

            _updateProgress.FinishBlock((int)STATE.ANALYZE);
            UpdateUpdateProgress();
            
            _logger.PrintInfo("[BTUpdater]:资源分析完毕，准备进行各种文件操作");
            
            //** 最后进行文件操作 到这里说明资源全部成功下载 等=*/
            //** 把downloaded的resInfo mirror到本地最新来，这样才能用做下次更新比较 等=*/
            //** 然后删除 临时文件夹 等 =*/
            operations.Add(new ReplaceFile(downloadedResInfoFilePath, _clientResInfoFile.FullName));
            // Added after the operations from the analyzer and the resinfo replacement, so the
            // temp folder holding the downloads is removed last and the next check compares
            // against the new resinfo.
            operations.Add(new RemoveDirectory(TempDirectory));

            if(_updateTask != null)
            {
                _updateTask.SetState((short)STATE.OPERATION);
            }
            
            // The operations run synchronously on a worker thread; the coroutine polls the task so
            // the main thread keeps running.
            var operationTask = new AsyncTask();
            Loom.RunAsync(() => {
                var operationsResult = OperationMgr.Instance.ExecuteSync(operations, Tag);
                if(operationsResult.Status == OperationState.OS_ABORT)
                {
                    operationTask.Fail(-1, operationsResult.Message);
                    return;
                }
                //更新之后，把已经下载成功的版本做为当前版本
                LatestVersion = _serverVersion;
                  
                // An abort fails the task above; any other result sets LatestVersion before
                // success is reported.
                operationTask.Success();
            });
            while(operationTask.Status == TaskStatus.TS_PENDING)
            {
                yield return null;
            }
            if(operationTask.Status != TaskStatus.TS_FINISHED)
            {
                _logger.PrintError("文件操作错误：msg={0}", operationTask.Message);
                Fail(UpdateError.OperationError, operationTask.Message);
                yield break;
            }
            SetiOSNoBackupFlag();
            
            _logger.PrintInfo("[BTUpdater]:文件操作成功，更新完毕，重新检查是否有新版本");
            
            _updateProgress.FinishBlock((int)STATE.OPERATION);
            UpdateUpdateProgress();
            
            // Checks again from the version just installed; with _sureToUpdate set, CheckInternal
            // either finishes the update or starts another pass.
            CheckInternal(_serverVersion);
        }

        void SetiOSNoBackupFlag()
        {
            
        }
        /// <summary>
        /// Example: entry "a.zip" with TempDirectory "T" gives full name "T/a.zip", requested only
        /// if that file is missing or its MD5 differs from the entry's checksum.
        /// </summary>
        List<FileToDownload> GetDownloadList(FileListFile remoteListFile)
        {
            List<FileToDownload> filesToDownload = new List<FileToDownload>();

            foreach (var f in remoteListFile.Entris)
            {
                string fullName = Path.Combine(TempDirectory, f.path);
                bool existsInTmpDir = ExistsFileInTmpDir(fullName, f.checksum);
                
                if (!existsInTmpDir) {
                    FileToDownload fileToDownload = new FileToDownload();
                    fileToDownload.localPath = f.path;
                    fileToDownload.uri = GetFullUriForResFile(f.path);
                    fileToDownload.checksum = f.checksum;
                    fileToDownload.fullName = fullName;
                    
                    filesToDownload.Add(fileToDownload);
                }
                else
                {
                    _logger.PrintInfo("文件已存在在临时文件夹中且checksum一致，无需下载:file={0}", fullName);
                }

                // The entry is changed in place to its full temp path, downloaded or not, because
                // the unzip loop later reads these paths as files on disk.
                f.path = fullName;
            }
            
            return filesToDownload;
        }

        /// <summary>
        /// Resolves both paths fully and needs the result to begin with the temp folder plus a
        /// separator. Example: TempDirectory "/tmp/x" with "../y" gives "/tmp/y", rejected; a
        /// rooted entry replaces the base in Path.Combine and fails the same way.
        /// </summary>
        private bool IsPathInsideTempDirectory(string relativePath)
        {
            if(relativePath == null)
            {
                return false;
            }
            try
            {
                string tempDir = TempDirectory ?? string.Empty;
                // The separator is added after trimming, so a sibling folder such as "/tmp/xy"
                // cannot pass as lying inside "/tmp/x".
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(tempDir) ? "." : tempDir)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Null paths and any path that makes Path methods throw count as outside.
                string fullPath = Path.GetFullPath(Path.Combine(tempDir, relativePath));
                return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
            }
            catch(Exception)
            {
                return false;
            }
        }

        bool ExistsFileInTmpDir (string fileFullName, string checksum)
        {
            // The comparison is ordinal and case-sensitive, so the list's checksums must match the
            // case of the hash string MD5 returns.
            if (File.Exists (fileFullName) && string.Equals(MD5.GetMD5HashFromFile(fileFullName), checksum)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by checks and updates. The response callback stores the server status in _state,
        /// and _sureToUpdate decides whether it ends a check, finishes the update, or starts
        /// another download pass.
        /// </summary>
        void CheckInternal(ResVersion versionToCheck)
        {
            //首先，需要构建一个请求，根据当前的版本等返回一个int作为回复
            GetServerVersionRequest rqst =  GetRequestData(versionToCheck);
            _httpRpc.Call<GetServerVersionResponse>(
                _rpcMethodId,
                rqst,
                (RpcError rpcError, ResponseMsg<GetServerVersionResponse> msg, object userData) => {
                    if(rpcError != RpcError.None)
                    {
                        _logger.PrintError("[BTUpdater]：请求'GetServerVersionRequest'错误：" + rpcError.ToString());
                        if(_sureToUpdate)
                        {
                            Fail(UpdateError.GetServerVersionError, "请求错误:" + rpcError.ToString());    
                        }
                        else
                        {
                            Fail_Check(UpdateError.GetServerVersionError, "请求错误:" + rpcError.ToString());
                        }
                        return;
                    }
                    
                    // A transport error and a non-Ok result code both stop here through Fail or
                    // Fail_Check, and leave _state unchanged.
                    GetServerVersionResponse.Error error = (GetServerVersionResponse.Error)msg.resultCode;
                    
                    if(error != GetServerVersionResponse.Error.Ok)
                    {
                        _logger.PrintError("[BTUpdater]：请求'GetServerVersionRequest'错误：" + error.ToString());
                        if(_sureToUpdate)
                        {
                            Fail(UpdateError.GetServerVersionError, string.Format("返回错误:error={0},errorMsg = {1}.", error.ToString(), msg.resultMsg));    
                        }
                        else
                        {
                            Fail_Check(UpdateError.GetServerVersionError, string.Format("返回错误:error={0},errorMsg = {1}.", error.ToString(), msg.resultMsg));
                        }
                        
                        return;
                    }
                    GetServerVersionResponse resultInfo = msg.resultMap;
                    // Statuses other than the four cases below skip the switch and end a check as
                    // a success carrying that status.
                    _state = (UpdateState)resultInfo.statusCode;
                    switch(_state)
                    {
                        case UpdateState.US_NOT_CHANGE:
                            if(_sureToUpdate)
                            {
                                Success();
                                return;
                            }
                            break;
                        case UpdateState.US_UPDATE_FROM_STORE:
                            if(_sureToUpdate)
                            {
                                _logger.PrintError("BTUpdater：在更新操作内部check时，发现返回US_UPDATE_FROM_STORE，这是不合理的，请在服务器后台进行合理的操作");
                                Success();
                                return;
                            }
                            break;
                        case UpdateState.US_UPDATRE_FROM_STORE_OPTIONAL:
                            if(_sureToUpdate)
                            {
                                //商店操作非强制
                                Success(true);
                                return;
                            }
                            break;    
                        // In a plain check this only stores the update details and reports
                        // US_UPDATE; the caller then calls Update to use them.
                        case UpdateState.US_UPDATE:
                            {
                                //取得更新的信息
                                _updateInfo = new UpdateInfo();
                                _updateInfo.version = resultInfo.serverVersion;
                                _updateInfo.resVersion = resultInfo.serverResVersion;
                                _updateInfo.versionDescription = resultInfo.serverVersionDescription;
                                _updateInfo.fileListFileUri = GetFullUri(resultInfo.serverResInfoFileUri);
                                try
                                {
                                    // The checksum field can hold one value per platform; a parse
                                    // exception ends the check or update with
                                    // GetServerVersionError.
                                    _updateInfo.fileListFileChecksum = GetChecksumValueFromServerResponse(resultInfo.serverResInfoFileMd5, rqst.platform);
                                }
                                catch(System.Exception ex)
                                {
                                    if(_sureToUpdate)
                                    {
                                        Fail(UpdateError.GetServerVersionError, string.Format("解析checksum字段错误:ex={0}.", ex.ToString()));    
                                    }
                                    else
                                    {
                                        Fail_Check(UpdateError.GetServerVersionError, string.Format("解析checksum字段错误:ex={0}.", ex.ToString()));
                                    }
                                    return;
                                }
                                    
                                
				                // Kept so that, after the operations succeed, LatestVersion is set
				                // and the follow-up check starts from this version.
				                _serverVersion = new ResVersion(resultInfo.serverVersion, resultInfo.serverResVersion);
                                //计算resinfoxml的地址
                                int pos = resultInfo.serverResInfoFileUri.LastIndexOf('/');
                                // Everything up to and including the last '/'; a URI with no '/'
                                // gives an empty folder, since pos is -1.
                                _serverResDir = resultInfo.serverResInfoFileUri.Substring(0, pos + 1);
                                
                                // Inside an update the next pass starts right away without
                                // reporting a check result.
                                if(_sureToUpdate)
                                {
                                    //找到了资源信息文件，开始准备下载，下载完成之后开始对比分析，然后根据分析结果再进行修改操作
                                    DoUpdateAction();
                                    return;
                                }
                            }
                            break;
                    }
                    
                    // Reached for every status when checking only, and for unlisted statuses
                    // during an update.
                    Success_Check();
                },
                null
                );
        }
        
        /// <summary>
        /// Picks this platform's value from a "key:value;key:value" list. Example:
        /// "android:abc;ios:def" on iOS splits on ';', finds "ios" in the second pair and returns
        /// "def".
        /// </summary>
        string GetChecksumValueFromServerResponse(string serverValue, GetServerVersionRequest.Platform platform)
        {
            const char SPLIT_PAIR_CHAR = ';';
            const char SPLIT_KV_CHAR = ':';



            string res = serverValue;
            string split_key = "android";

            // Any other platform value keeps the key "android".
            switch (platform)
            {
                case GetServerVersionRequest.Platform.Android:
                    split_key = "android";
                    break;
                case GetServerVersionRequest.Platform.iOS:
                    split_key = "ios";
                    break;
                case GetServerVersionRequest.Platform.WinStandalone:
                    split_key = "pc";
                    break;
            }

            string[] pairValueArr = serverValue.Split(SPLIT_PAIR_CHAR);

            // With no matching pair, the whole server string is returned unchanged, which also
            // covers a plain single checksum.
            if (pairValueArr != null)
            {
                foreach (string iter in pairValueArr)
                {
                    // Contains matches the key anywhere in a pair, and the first match is used.
                    if (!iter.Contains(split_key))
                    {
                        continue;
                    }

                    string[] kv = iter.Split(SPLIT_KV_CHAR);
                    res = kv[1];
                    return res;
                }
            }

            return res;
        }

        /// <summary>
        /// Called at the start of every check, before the RPC is sent, so an exception here reaches
        /// the caller of CheckUpdate or the update coroutine.
        /// </summary>
        GetServerVersionRequest GetRequestData(ResVersion v)
        {
            GetServerVersionRequest rqst = new GetServerVersionRequest();
			rqst.data = RpcData;

			rqst.clientVersion = v.Version;
			
			// Example: version "1.2" becomes "1.2_test" when InternalMode is set.
			if(InternalMode)
            {
                rqst.clientVersion += "_test";
            }
            
            rqst.resVersion = v.ResVer;
            
            var rPlatform = Application.platform;
            switch(rPlatform)
            {
                // In the editor the platform field is not assigned and keeps its default value.
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    break;
                case RuntimePlatform.WindowsPlayer:
                    rqst.platform = GetServerVersionRequest.Platform.WinStandalone;
                    break;
                case RuntimePlatform.Android:
                    rqst.platform = GetServerVersionRequest.Platform.Android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    rqst.platform = GetServerVersionRequest.Platform.iOS;
                    break;
                // Any other runtime platform throws before a request is sent.
                default:
                    throw new System.PlatformNotSupportedException("当前RuntimePlatform不支持,=" + rPlatform); 
            }
            
            return rqst;
        }
        
        //检查后确认更新时，进行的操作
        void DoUpdateAction()
        {
            // Counts how many download passes have started on this instance.
            ++_counter;
            if(_updateTask != null)
            {
                _updateTask.SetState((short)STATE.WAIT_FILE_LIST);
            }
            
            //首先下载资源文件列表 return a task which indicates when 到列表的文件全部下载完成 
            //将其放置到BTUpdater的临时文件夹 等地址下
            string fileListSavePath = GetFileListFilePath();
            // Needs _updateInfo from a US_UPDATE response; the downloader checks the list file
            // against its checksum and saves it in TempDirectory.
            ITask resListfileTask = _downloader.Download (_updateInfo.fileListFileUri, _updateInfo.fileListFileChecksum, fileListSavePath);
            
            //然后启动协程按顺序做之后的操作
            Loom.StartCoroutine(WaitForResListFile(resListfileTask));
        }
        
        string GetFileListFilePath()
        {
            return Path.Combine(TempDirectory, FILENAME_OF_FILES_TO_DOWNLOAD);
        }
        
        #region 暴露出来的接口
        /// <summary>
        /// The callback is kept in a field and also used by later checks that start without a new
        /// callback.
        /// </summary>
        public void CheckUpdate(CheckUpdateCallback callback)
        {
            _checkUpdateCallback = callback;
            CheckInternal(_clientResInfoFile.Version);
        }
        /// <summary>
        /// Passes null to the overload, which also clears any callback set earlier.
        /// </summary>
        public ITask<UpdateState> CheckUpdate()
        {
            _checkUpdateTask = new AsyncTask<UpdateState>();
            CheckUpdate(null);
            
            return _checkUpdateTask;
        }
        /// <summary>
        /// If the last check did not return US_UPDATE, including when no check has been made, the
        /// callback gets UR_OK at once and nothing is downloaded.
        /// </summary>
        public void Update(UpdateCallback callback)
        {
            if(_state != UpdateState.US_UPDATE)
            {
                if(callback != null)
                {
                    callback(this, UpdateResult.UR_OK, UpdateError.Ok);    
                }
                return;
            }
            
            _sureToUpdate = true;
            _updateCallback = callback;
            // The progress blocks are made only on the first call; a later call reuses the same
            // Progress object.
            if(_updateProgress == null)
            {
                _updateProgress = new Progress();
                _updateProgress.AddBlocks(
                    new Progress.Block((int)STATE.WAIT_FILE_LIST, PROGRESS_WAITFILELIST),
                    new Progress.Block((int)STATE.DOWNLOADFILES, PROGRESS_DOWNLOADFILES),
                    new Progress.Block((int)STATE.UNZIP, PROGRESS_UNZIP),
                    new Progress.Block((int)STATE.ANALYZE, PROGRESS_ANALYZE),
                    new Progress.Block((int)STATE.OPERATION, PROGRESS_OPERATION)
                    );
            }
            DoUpdateAction();
        }
        /// <summary>
        /// Same entry as the callback overload but reports through a new task, with fresh progress
        /// blocks on every call.
        /// </summary>
        public ITask<UpdateResult> Update()
        {
            if(_state != UpdateState.US_UPDATE)
            {
                // An already finished task holding UR_OK is returned when there is nothing to
                // update.
                return new AsyncTask<UpdateResult>(SolroRel.Core.TaskStatus.TS_FINISHED, (short)UpdateResult.UR_OK);
            }
            
            _sureToUpdate = true;
            
            _updateTask = new AsyncTask<UpdateResult>();
            _updateProgress = new Progress();
            _updateProgress.AddBlocks(
                new Progress.Block((int)STATE.WAIT_FILE_LIST, PROGRESS_WAITFILELIST),
                new Progress.Block((int)STATE.DOWNLOADFILES, PROGRESS_DOWNLOADFILES),
                new Progress.Block((int)STATE.UNZIP, PROGRESS_UNZIP),
                new Progress.Block((int)STATE.ANALYZE, PROGRESS_ANALYZE),
                new Progress.Block((int)STATE.OPERATION, PROGRESS_OPERATION)
                );
            
            DoUpdateAction();
            
            return _updateTask;
        }
        
        /// <summary>
        /// Both callbacks receive this updater as the sender; UpdateError.Ok marks success.
        /// </summary>
        public delegate void UpdateCallback(BTUpdater sender, UpdateResult result, UpdateError error);
        public delegate void CheckUpdateCallback(BTUpdater sender, UpdateState state, UpdateError error);
        #endregion
    }
}
