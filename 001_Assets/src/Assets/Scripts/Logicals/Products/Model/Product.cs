/*
 * Models one downloadable product and its local resource state, which moves between Developing,
 * Undownloaded, Downloading and Downloaded. CheckUpdate inspects resinfo.bytes under ResRootDir,
 * so SetResRootDir must be called first. A missing file means not downloaded, an unreadable or
 * wrong-version file deletes the whole directory, and a valid file marks the product Downloaded
 * and may ask the updater for a newer version. StartDownload creates an outer AsyncTask and asks
 * the updater to check; only an update result starts the inner download, whose progress a
 * coroutine folds into the outer task. State changes are announced through EventDispatcher, with
 * PRODUCT_UPDATED as the common signal.
 */
#region

using System;
using System.Collections;
using System.IO;
using Assets.Scripts.Defines;
using Assets.Scripts.Sys.Net;
using SolroRel.Core;
using SolroRel.Updater;
using SolroRel.Updater.Model;
using SolroRel.Net.HttpRpc;
using Cyvezo;
using Cyvezo.Common;
using Logger = Cyvezo.Common.Logger;
using Assets.Scripts.Debugs;

#endregion

namespace Assets.Scripts.Logicals.Products.Model
{

    public class Product
    {
        /// <summary>
        /// This is the share of the outer task's progress given to the pre-download check; the
        /// remaining 0.9 is scaled from the inner download.
        /// </summary>
        private const float PROGRESS_DOWNLOAD_CHECK = 0.1f;

        private ProductState _state;
        /// <summary>
        /// _downloadTask is the updater's own download; _downloadTotalTask is the outer task handed
        /// out by GetDownloadTask, and it covers both the check and the download.
        /// </summary>
        private ITask _downloadTask;
        private AsyncTask _downloadTotalTask;
        private Logger _logger;

        public Product(ProductDescriptionFile.Line line)
        {
            _logger = Log.Product;

            Code = line.productCode;
            Name = line.productName;
            GameName = line.gameName;
            Description = line.description;
            UIResPath = line.uiResPath;
            // Products flagged as developing start in Developing, which CheckUpdate leaves
            // untouched; all others start as Undownloaded until CheckUpdate finds local resources.
            _state = line.developing ? ProductState.Developing : ProductState.Undownloaded;

            HasNewVersion = false;
            Activated = false;
        }

        public string Code { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string UIResPath { get; private set; }

        public ProductState State { get { return _state; } }
        public bool Activated { get; set; }

        public string GameName { get; private set; }

        public NewVersion NewVersionInfo { get; private set; }

        public bool HasNewVersion { get; private set; }

        public string ResRootDir { get; private set; }

        #region 只在ProductManager中使用的方法

        public void SetResRootDir(string dir)
        {
            ResRootDir = dir;
        }

        public string GetAbsolutePath(string relativeFilePath)
        {
            // This throws if ResRootDir has not been set, because Path.Combine rejects a null
            // path.
            return Path.Combine(ResRootDir, relativeFilePath);
        }

        public void Delete()
        {
            _logger.PrintInfo("产品{0},开始删除所有资源", Name);

            try
            {
                // The recursive delete also removes resinfo.bytes, so the next CheckUpdate sees
                // the product as not downloaded. A failure is only logged, and the state below is
                // reset whether or not the files are gone.
                Directory.Delete(ResRootDir, true);
            }
            catch (Exception e)
            {
                _logger.PrintError("产品{0},删除产品资源目录错误:path={1},ex={2}", Name, ResRootDir, e.ToString());
            }
            finally
            {
            }

            _state = ProductState.Undownloaded;

            HasNewVersion = false;
            NewVersionInfo = null;

            if (_downloadTotalTask != null)
            {
                // Both tasks are disposed and cleared, so GetDownloadTask returns null afterwards.
                _downloadTotalTask.Dispose();
                _downloadTotalTask = null;
            }

            if (_downloadTask != null)
            {
                _downloadTask.Dispose();
                _downloadTask = null;
            }

            _downloadTask = null;

            TriggerUpdatedEvent();
        }

        public ITask GetDownloadTask()
        {
            // Returns the outer task, whose progress already includes the 0.1 check share. It is
            // null before StartDownload and after Delete or ResetState.
            return _downloadTotalTask;
        }

        /// <summary>
        /// 重置下载前的状态
        /// </summary>
        public void ResetState()
        {
            // Only a download in progress is rolled back; Downloaded and Developing are kept. The
            // outer task is dropped without being disposed.
            if (_state == ProductState.Downloading)
            {
                _state = ProductState.Undownloaded;
            }

            _downloadTotalTask = null;

            TriggerUpdatedEvent();
        }

        public void StartDownload()
        {
            // A product that is Downloading, Downloaded or Developing logs an error and returns,
            // so a second start has no effect.
            if (_state != ProductState.Undownloaded)
            {
                _logger.PrintError("产品{0}不在Undownloaded状态，竟然点击了下载请求", Name);
                return;
            }

            _state = ProductState.Downloading;

            string taskCode = Code;
            // The task is keyed by the product code and exists before the events fire, so
            // listeners of PRODUCT_STARTDOWNLOAD can already fetch it through GetDownloadTask.
            _downloadTotalTask = new AsyncTask(taskCode);

            TriggerUpdatedEvent();

            TriggerStartDownloadEvent();

            Download();
        }

        public void CheckUpdate()
        {
            if (State == ProductState.Developing)
                return;

            _logger.PrintInfo("开始检查产品'{0}'的资源版本情况", Name);

            // The presence of resinfo.bytes alone decides whether the product is treated as
            // installed.
            string ri = GetAbsolutePath("resinfo.bytes");
            bool isExist = File.Exists(ri);

            if (!isExist)
            {
                _logger.PrintInfo("产品'{0}' resinfo文件不存在，认为：产品资源尚未下载", Name);

                HasNewVersion = false;

                _state = ProductState.Undownloaded;

                return;
            }

            bool isResInfoFileBroken = false;
            ResInfoFile localResInfoFile = null;

            try
            {
                localResInfoFile = new ResInfoFile(ri);
                localResInfoFile.ReadCsv();

                // Only a file whose recorded version string is exactly "1.2.0" is accepted;
                // Download writes the same string when it creates the file.
                if (localResInfoFile.Version.Version != "1.2.0")
                {
                    _logger.PrintError("资源描述文件中的代码版本号与当前编译代码中的不符合");
                    isResInfoFileBroken = true;
                }
            }
            catch (Exception e)
            {
                _logger.PrintError("产品{0},读取本地资源描述文件错误:path={1},ex={2}", Name, ri, e.ToString());
                isResInfoFileBroken = true;
            }

            if (isResInfoFileBroken)
            {
                // A broken description file causes the whole product directory to be deleted,
                // after which the product is Undownloaded.
                Delete();

                return;
            }

            _state = ProductState.Downloaded;

            TriggerUpdatedEvent();

            // The remote check runs only when the application config enables it; otherwise the
            // product stays Downloaded with HasNewVersion false.
            if (ApplicationMgr.Config.DoUpdateCheck)
            {
                BTUpdater cu = new BTUpdater("Product_" + Code, localResInfoFile, (short)Protocol.MethodId.Updater_Product, new BTUpdateAnalyzer(),
                    Singleton<HttpRpcManager>.Instance,
                    Singleton<Downloader>.Instance, null, Log.Application);

                if (ApplicationBase.IsInternal())
                    cu.InternalMode = true;

                cu.CDN = SystemVars.CDN;
                cu.RpcData = Code;

                // Only US_UPDATE changes state here, setting HasNewVersion and NewVersionInfo from
                // the updater's UpdateInfo; the store-update results are only logged as errors.
                cu.CheckUpdate((sender2, state, error) =>
                {
                    switch (state)
                    {
                        case UpdateState.US_UPDATE_FROM_STORE:
                            {
                                _logger.PrintError("产品'{0}'检查更新情况错误：竟然返回UPDATE_FROM_STORE，不符合设计逻辑", Name);
                            }
                            break;
                        case UpdateState.US_UPDATRE_FROM_STORE_OPTIONAL:
                            {
                                _logger.PrintError("产品'{0}'检查更新情况错误：竟然返回UPDATRE_FROM_STORE_OPTIONAL，不符合设计逻辑", Name);
                            }
                            break;
                        case UpdateState.US_NOT_CHANGE:
                            {
                                _logger.PrintInfo("产品'{0}'检查更新情况:无更新", Name);
                            }
                            break;
                        case UpdateState.US_UPDATE:
                            {
                                _logger.PrintInfo("产品'{0}'检查更新情况:有更新", Name);

                                UpdateInfo ui = sender2.UpdateInfo;

                                HasNewVersion = true;
                                NewVersionInfo = new NewVersion()
                                {
                                    version = ui.version,
                                    resVersion = ui.resVersion,
                                    description = ui.versionDescription
                                };

                                TriggerUpdatedEvent();
                            }
                            break;
                        default:
                            break;
                    }
                });
            }
        }

        private void Download()
        {
            // 资源进行下载处理
            // 任务路径
            string ri = GetAbsolutePath("resinfo.bytes");

            // A fresh description file is created at the install path with version "1.2.0" and
            // given to the updater in place of any existing local one.
            ResInfoFile localResInfoFile = ResInfoFile.Create(ri, "1.2.0", -1);

            // The outer task starts at state 0 with no message before the check.
            _downloadTotalTask.SetState(0, null);

            //资源目录下载
            BTUpdater cu = new BTUpdater("Product_" + Code, localResInfoFile, (short)Protocol.MethodId.Updater_Product, new BTUpdateAnalyzer(),
                Singleton<HttpRpcManager>.Instance,
                Singleton<Downloader>.Instance, null, Log.Application);

            if (ApplicationBase.IsInternal())
                cu.InternalMode = true;

            cu.CDN = SystemVars.CDN;
            cu.RpcData = Code;
            // The retry count is set only on this download path, not on the check that CheckUpdate
            // runs.
            cu.FileDownloadRetryCount = 10; //2016-03-09 全部规则+10

            _logger.PrintInfo("产品'{0}'收到下载请求，准备进行更新情况的检查操作", Name);
            cu.CheckUpdate((sender, state, error) =>
            {
                // Every result other than US_UPDATE fails the outer task with code 1 and raises
                // the download error event, which returns the state to Undownloaded.
                switch (state) //基本上这里可以不用检查，在点击下载的时候之前已经检查过了
                {
                    case UpdateState.US_UPDATE_FROM_STORE:
                        {
                            _logger.PrintError("产品'{0}'检查更新情况错误：竟然返回UPDATE_FROM_STORE，不符合设计逻辑", Name);

                            _downloadTotalTask.Fail(1, "检查返回结果错误");
                            TriggerDownloadErrorEvent("下载失败");
                        }
                        break;
                    case UpdateState.US_UPDATRE_FROM_STORE_OPTIONAL:
                        {
                            _logger.PrintError("产品'{0}'检查更新情况错误：竟然返回UPDATRE_FROM_STORE_OPTIONAL，不符合设计逻辑", Name);

                            _downloadTotalTask.Fail(1, "检查返回结果错误");
                            TriggerDownloadErrorEvent("下载失败");
                        }
                        break;
                    case UpdateState.US_NOT_CHANGE:
                        {
                            _logger.PrintError("产品'{0}'下载请求前的检查更新:无更新，属于错误", Name);

                            _downloadTotalTask.Fail(1, "没有可下载的资源！");
                            TriggerDownloadErrorEvent("下载失败");
                        }
                        break;
                    case UpdateState.US_UPDATE:
                        {
                            _logger.PrintInfo("产品'{0}'下载请求前的检查更新情况:有更新，进行下载操作", Name);

                            _downloadTask = sender.Update();
                            // The completed check counts as the first 10% of overall progress.
                            _downloadTotalTask.Progress = PROGRESS_DOWNLOAD_CHECK;

                            MainThread.Instance.StartCoroutine(WaitDownloadTask());
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        private IEnumerator WaitDownloadTask()
        {
            short stateCode;
            string msg;
            // Polls the inner task once per frame while it is pending. Progress maps to 0.1 + 0.9
            // × inner, so an inner progress of 0.5 shows as 0.55, and the inner state code and
            // message are mirrored onto the outer task.
            while (_downloadTask.GetState(out stateCode, out msg) == TaskStatus.TS_PENDING)
            {
                _downloadTotalTask.Progress = PROGRESS_DOWNLOAD_CHECK + 0.9f * _downloadTask.Progress;
                _downloadTotalTask.SetState(stateCode, msg);

                yield return 1;
            }

            // Any status other than TS_FINISHED counts as failure: the error code is logged as an
            // UpdateError and the outer task fails with code 2.
            if (_downloadTask.Status != TaskStatus.TS_FINISHED)
            {
                UpdateError updateError = (UpdateError)(_downloadTask.ErrorCode);
                _logger.PrintError("产品'{0}'下载失败,error={1}", Name, updateError);

                _downloadTotalTask.Fail(2, null);
                TriggerDownloadErrorEvent("下载失败");

                yield break;
            }

            _logger.PrintInfo("产品'{0}'下载成功", Name);
            // Downloaded is set before Success, so listeners reacting to the task or the events
            // see the final state.
            _state = ProductState.Downloaded;

            _downloadTotalTask.Success(null);
            TriggerDownloadedEvent();
        }

        #endregion

        #region 外部不访问的的方法

        private void TriggerStartDownloadEvent()
        {
            EventDispatcher.TriggerEvent<string>("PRODUCT_STARTDOWNLOAD", Code);
            TriggerUpdatedEvent();
        }

        private void TriggerDownloadedEvent()
        {
            EventDispatcher.TriggerEvent<string>("PRODUCT_DOWNLOADED", Code);
            TriggerUpdatedEvent();
        }

        private void TriggerDownloadErrorEvent(string error)
        {
            // The state is reset before the events fire, so listeners see Undownloaded and can
            // start the download again.
            _state = ProductState.Undownloaded;

            ProductDownloadErrorArgs arg = new ProductDownloadErrorArgs(this, error);
            EventDispatcher.TriggerEvent<ProductDownloadErrorArgs>("PRODUCT_DOWNLOAD_ERROR", arg);
            TriggerUpdatedEvent();
        }

        private void TriggerUpdatedEvent()
        {
            // Listeners receive only the product code and read everything else from the product.
            EventDispatcher.TriggerEvent<string>("PRODUCT_UPDATED", Code);
        }

        private void TriggerError(string err)
        {
            _state = ProductState.Undownloaded;

            ProductOpError opError = new ProductOpError(Code, err);
            EventDispatcher.TriggerEvent<ProductOpError>("PRODUCT_OP_ERROR", opError);
            TriggerUpdatedEvent();
        }

        #endregion

        /// <summary>
        /// Filled from the updater's UpdateInfo when CheckUpdate finds an update, and cleared by
        /// Delete.
        /// </summary>
        public class NewVersion
        {
            public string version;
            public int resVersion;
            public string description;
        }
    }
}
