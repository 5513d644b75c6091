/*
 * Runs the app's startup sequence while a loading UI shows progress and status text. At start it
 * either waits for the splash screen to finish and plays the opening movie, or begins loading at
 * once, depending on build type and the splash screen's debug flag. Loading runs two independent
 * chains, each ending in one TaskFinished call: an online config request, and a resource copy
 * followed by an app update check. When the shared counter m_taskCount reaches zero,
 * InitBeforeEnterHub loads the dependency file and the product config and initializes the
 * managers. A failure in the copy, update or init steps ends its chain with FatalError instead of
 * TaskFinished.
 */
using Common.Assets;
using Assets.Scripts.Debugs;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Sys;
using SolroRel.Core;
using SolroRel.Files;
using SolroRel.Updater;
using SolroRel.Updater.Model;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Logicals.StartupScene
{
    public class StartupScene : Scene
    {
        /// <summary>
        /// Resource path of the loading UI prefab that onAwake loads before anything else runs.
        /// </summary>
        const string UI_PREFAB_PATH = "UI/StartupLoadingUI";
        //------------------------------------------------------------------------------

        // StartupLoading界面
        StartupLoadingUI m_loadingUI;
        // SplashScreen
        SplashScreen m_splashScreen;
        // 显示出StartupLoadingUI时的时间
        float m_loadingUIShowTime;
        // 启动任务数
        int m_taskCount;
        // 更新检查结果
        AppUpdateResult m_appUpdateResult = AppUpdateResult.Ok;

        /// <summary>
        /// Keys of the weighted blocks in _progress; each value is cast to int when a block is
        /// registered or finished.
        /// </summary>
        enum ProgressBlock : int
        {
            OnlineConfigGet = 0,
            CopyRes = 1,
            AppUpdate = 2,
            AppUpdate_Check = 3,
            AppUpdate_Update = 4,
            AppInit = 5,
        }
        /// <summary>
        /// Weighted overall progress. InitProgressBlock creates it anew on each LoadStartupAssets
        /// call, so it is null until then and UpdateProgress must not run earlier.
        /// </summary>
        Progress _progress;

        /// <summary>
        /// Only UpdateFromStore is ever written to m_appUpdateResult, and WaitAppUpdateFinish
        /// checks only for it; the optional value is just passed to task.Success.
        /// </summary>
        enum AppUpdateResult : int
        {
            Ok = 0,
            UpdateFromStore,
            UpdateFromStore_Optional,
        }

        //------------------------------------------------------------------------------
        public StartupScene()
        {
        }

        //------------------------------------------------------------------------------
        override protected void onAwake()
        {
            // The base Scene.onAwake registers this scene with SceneMgr before the UI is loaded.
            base.onAwake();

            // 先加载必须的资源
            m_loadingUI = AssetLoader.Instance.LoadResourceGo<StartupLoadingUI>(UI_PREFAB_PATH);
            // A failed load is only logged; the rest of the startup chain uses m_loadingUI without
            // checking it again.
            if (m_loadingUI == null)
            {
                LogError("Awake():加载StartupLoadingUI资源失败");
                return;
            }
        }
        //------------------------------------------------------------------------------
        override protected void onStart()
        {
            
            base.onStart();

            m_splashScreen = MonoSingleton<SplashScreen>.Instance;

            // Public builds always wait for an existing splash screen's OnFinish. Other builds
            // wait only when the splash screen's debug flag is set, and otherwise destroy it and
            // load at once. Only the OnFinish path plays the movie and calls Show(true) on the
            // loading UI.
            if (ApplicationBase.IsPublic())
            {
                if (m_splashScreen != null)
                {
                    m_splashScreen.OnFinish += SplashScreen_OnFinish;
                }
                else
                {
                    Log("无SplashScreen,加载启动时的必要资源");
                    LoadStartupAssets();
                }
            }
            else
            {
                if (m_splashScreen != null)
                {
                    if (m_splashScreen.debug)
                    {
                        m_splashScreen.OnFinish += SplashScreen_OnFinish;
                    }
                    else
                    {
                        m_splashScreen.DestroyImmediate();
                        // 加载启动时的基本数据
                        LoadStartupAssets();
                    }
                }
                else
                {
                    // 加载启动时的基本数据
                    LoadStartupAssets();
                }

            }
        }

        //------------------------------------------------------------------------------
        protected override void OnUnload()
        {
            // The null check covers the case where onAwake failed to load the UI.
            if(m_loadingUI != null)
            {
                m_loadingUI.Show(false);
            }
            m_loadingUI = null;

            // UnloadFinish completes the task that Scene.Unload returned, so this scene finishes
            // unloading synchronously within Unload.
            base.OnUnload();

            // 卸载完成
            UnloadFinish();
        }

        //------------------------------------------------------------------------------
        IEnumerator Startup()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0.1f);
        }

        //------------------------------------------------------------------------------
        void SplashScreen_OnFinish()
        {
            Log("SplashScreen完成,开始播放开机动画");
            // Detaching right away makes the movie start only once, even if OnFinish is raised
            // again.
            MonoSingleton<SplashScreen>.Instance.OnFinish -= SplashScreen_OnFinish;

            // 开始播放开机动画
            StartCoroutine(PlayStartupMovie());
        }

        //------------------------------------------------------------------------------
        IEnumerator PlayStartupMovie()
        {
            // The flag is saved before playback. The first run plays with Hidden controls, so
            // input cannot cancel it; later runs use CancelOnInput, so the player can skip it.
            if(!Options.Instance.GetBool(Option.HAS_SEEN_OP))
            {
                Log("第一次播放OP");
                // 第一次播放op
                Options.Instance.SetBool(Option.HAS_SEEN_OP, true);
                Handheld.PlayFullScreenMovie("Movie/OP.mp4", Color.black, FullScreenMovieControlMode.Hidden);
            }
            else
            {
                Log("非第一次播放OP");
                Handheld.PlayFullScreenMovie("Movie/OP.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
            }

            // On mobile there is one extra second before the splash screen is destroyed; other
            // platforms destroy it immediately.
            if(Application.isMobilePlatform)
            {
                Log("移动平台，开始播放开机影片后，等待1秒后才淡出屏幕");
                yield return new WaitForSeconds(1);
            }
            else
            {
                Log("非移动平台，直接淡出屏幕");
            }

            // 毁掉splashscreen
            MonoSingleton<SplashScreen>.Instance.Destroy();

            // 进入显示界面
            m_loadingUI.Show(true);
            // WaitToHide uses this time so the UI stays up for a fixed span after it appears.
            m_loadingUIShowTime = Time.time;

            yield return new WaitForSeconds(1);

            LoadStartupAssets();
        }


        //------------------------------------------------------------------------------
        void InitProgressBlock()
        {
            // The block weights are 5, 60, 30 and 5, which sum to 100, so the resource copy
            // carries the largest share of the bar.
            _progress = new Progress();
            _progress.AddBlocks(new Progress.Block[]
            {
                new Progress.Block((int)ProgressBlock.OnlineConfigGet, 5),
                new Progress.Block((int)ProgressBlock.CopyRes, 60),
                new Progress.Block((int)ProgressBlock.AppUpdate, 30),
                new Progress.Block((int)ProgressBlock.AppInit, 5),
            });
        }

        //------------------------------------------------------------------------------
        void UpdateProgress()
        {
            // Pushes the current combined value to the UI; it is called after every block update.
            m_loadingUI.UpdateProgress(_progress.Value);
        }
        void SetText(string text)
        {
            m_loadingUI.SetText(text);
        }
        /// <summary>
        /// After this no TaskFinished call follows, so m_taskCount never reaches zero and
        /// InitBeforeEnterHub does not run.
        /// </summary>
        void FatalError(string err)
        {
            m_loadingUI.FatalError(err);
        }


        //------------------------------------------------------------------------------
        void LoadStartupAssets()
        {
            InitProgressBlock();

            // Two completions are needed: the online config handler (success or failure) and
            // OnAppUpdateCheckFinish at the end of the copy-and-update chain.
            m_taskCount = 2;

            SetText("启动中");
            UpdateProgress();

            Init_iOSPlatform();

            Debugs.Log.Application.PrintInfo("启动的任务开始：有{0}个任务", m_taskCount);

            // 获得服务器信息
            Singleton<OnlineConfigModule>.Instance.OnUpdateSuccess += OnlineConfigUpdateSuccess;
            // Both handlers are attached before Update() is called, so a reply that arrives at
            // once is not missed.
            Singleton<OnlineConfigModule>.Instance.OnUpdateFail += OnlineConfigUpdateFail;
            Debugs.Log.Application.PrintInfo("在线参数：发出请求.");
            Singleton<OnlineConfigModule>.Instance.Update();

            // 拷贝资源
            CopyResFromStreamingAssetToPersistent();
        }

        //---------------------------------------------------------------------------------------------------
        void Init_iOSPlatform()
        {
        }
        
        //---------------------------------------------------------------------------------------------------
        void OnlineConfigUpdateFail(string err)
        {
            Debugs.Log.Application.PrintError("OnlineConfig更新发生错误：" + err);
            // Failure still finishes the block and the task, so startup goes on without online
            // config. The handlers are detached here too, as on success.
            Singleton<OnlineConfigModule>.Instance.OnUpdateSuccess -= OnlineConfigUpdateSuccess;
            Singleton<OnlineConfigModule>.Instance.OnUpdateFail -= OnlineConfigUpdateFail;
            _progress.FinishBlock((int)ProgressBlock.OnlineConfigGet);
            UpdateProgress();

            TaskFinished();
        }

        //---------------------------------------------------------------------------------------------------
        void OnlineConfigUpdateSuccess()
        {
            Singleton<OnlineConfigModule>.Instance.OnUpdateSuccess -= OnlineConfigUpdateSuccess;
            Singleton<OnlineConfigModule>.Instance.OnUpdateFail -= OnlineConfigUpdateFail;

            // The OnlineConfigs singleton is updated before the block is marked done and the task
            // is counted.
            Singleton<Assets.Scripts.Logicals.OnlineConfig.OnlineConfigs>.Instance.Update();

            _progress.FinishBlock((int)ProgressBlock.OnlineConfigGet);
            UpdateProgress();

            Debugs.Log.Application.PrintInfo("OnlineConfig完毕");

            TaskFinished();
        }

        //---------------------------------------------------------------------------------------------------
        IEnumerator WaitToHide()
        {
            // t = 4 - elapsed seconds. If the UI was shown at 10.0 and this runs at 12.5, t = 1 -
            // 2.5 + 3 = 1.5, so the UI hides at 14.0, four seconds after it appeared. If the movie
            // path was skipped, m_loadingUIShowTime is still 0 and elapsed counts from game start.
            var t = 1 - (Time.time - m_loadingUIShowTime) + 3;
            yield return new WaitForSeconds(t);

            m_loadingUI.Show(false);
        }

        //---------------------------------------------------------------------------------------------------
        void TaskFinished()
        {
            // Init runs only when the count lands exactly on zero; any further call drives it
            // negative and does not trigger it again.
            --m_taskCount;
            if (m_taskCount == 0)
            {
                InitBeforeEnterHub();
            }
        }
        //---------------------------------------------------------------------------------------------------
        private void CopyResFromStreamingAssetToPersistent()
        {
            SetText("资源拷贝");
            Debugs.Log.Application.PrintInfo("进行资源拷贝");

            // The copy reads "file_list.bytes" from StreamingAssets and writes to the persistent
            // path. Its "1.2.0" string is the same value DoAppUpdaterCheck later requires in the
            // res info file.
            var task = new BuiltinAssetsCopy(FileVars.AppResPath_StreamingAssets, "file_list.bytes", FileVars.AppResPath_Persistent, "1.2.0", Debugs.Log.Application);
            // 设置临时目录到temp目录内
            task.TempDirectory = Path.Combine(FileVars.TempDir, "asset_copy");
            // Start() returns the ITask that the coroutine polls each frame.
            StartCoroutine(WaitCopyResTask(task.Start()));
        }

        //---------------------------------------------------------------------------------------------------
        private IEnumerator WaitCopyResTask(ITask task)
        {
            string textToShow = null;
            short prevState = 0;
            short opState;
            string msg;
            TaskStatus status;

            // Each frame while the copy is pending, the task's progress is fed into the CopyRes
            // block.
            while ((status = task.GetState(out opState, out msg)) == TaskStatus.TS_PENDING)
            {
                _progress.UpdateBlockProgress((int)ProgressBlock.CopyRes, task.Progress);
                UpdateProgress();

                // Status text changes only when the copy step changes; a new msg within the same
                // step is not shown.
                if (prevState != opState)
                {
                    prevState = opState;
                    //--更新opText
                    textToShow = null;

                    switch ((BuiltinAssetsCopy.State)opState)
                    {
                        case BuiltinAssetsCopy.State.CheckExistTag:
                            if (string.IsNullOrEmpty(msg))
                            {
                                textToShow = "资源拷贝：正在检查已有标记";
                            }
                            else
                            {
                                textToShow = string.Format("资源拷贝：正在检查已有标记,{0}", msg);
                            }
                            break;
                        case BuiltinAssetsCopy.State.ReadFileList:
                            if (string.IsNullOrEmpty(msg))
                            {
                                textToShow = "资源拷贝：正在读取文件列表";
                            }
                            else
                            {
                                textToShow = string.Format("资源拷贝：正在读取文件列表,{0}", msg);
                            }

                            break;
                        case BuiltinAssetsCopy.State.DoCopy:
                            if (string.IsNullOrEmpty(msg))
                            {
                                textToShow = "资源拷贝：复制";
                            }
                            else
                            {
                                textToShow = string.Format("资源拷贝：复制,{0}", msg);
                            }
                            break;
                        case BuiltinAssetsCopy.State.Unzip:
                            if (string.IsNullOrEmpty(msg))
                            {
                                textToShow = "资源拷贝：解压";
                            }
                            else
                            {
                                textToShow = string.Format("资源拷贝：解压,{0}", msg);
                            }
                            break;
                        case BuiltinAssetsCopy.State.CreateTag:
                            if (string.IsNullOrEmpty(msg))
                            {
                                textToShow = "资源拷贝：正在完成";
                            }
                            else
                            {
                                textToShow = string.Format("资源拷贝：正在完成,{0}", msg);
                            }
                            break;

                    }

                    if (!string.IsNullOrEmpty(textToShow))
                    {
                        SetText(textToShow);
                    }
                }


                // Yielding a non-null value resumes the coroutine on the next frame.
                yield return 1;
            }


            // On failure the error code picks the message; only the copy and unzip errors append
            // msg from the last GetState. An Ok or unlisted code shows nothing, and the chain
            // stops there. Any final status other than failure counts as done.
            if (status == TaskStatus.TS_FAILED)
            {
                var error = (BuiltinAssetsCopy.Error)task.ErrorCode;
                switch (error)
                {
                    case BuiltinAssetsCopy.Error.Ok:
                        break;
                    case BuiltinAssetsCopy.Error.ExistTagReadError:
                        FatalError("资源拷贝错误：读取已存在的标记失败");
                        break;
                    case BuiltinAssetsCopy.Error.FileListReadError:
                        FatalError("资源拷贝错误：文件列表读取失败");
                        break;
                    case BuiltinAssetsCopy.Error.FileCopyError:
                        FatalError("资源拷贝错误：复制文件失败," +msg);
                        break;
                    case BuiltinAssetsCopy.Error.UnzipError:
                        FatalError("资源拷贝错误：解压文件失败," +msg);
                        break;
                    case BuiltinAssetsCopy.Error.CreateTagError:
                        FatalError("资源拷贝错误：创建标记失败");
                        break;
                }
            }
            else
            {
                OnCopyResFinish();
            }
        }



        //---------------------------------------------------------------------------------------------------
        void OnCopyResFinish()
        {
            Debugs.Log.Application.PrintInfo("资源拷贝：完成!!!");

            _progress.FinishBlock((int)ProgressBlock.CopyRes);
            UpdateProgress();

            SetText("资源拷贝完成，检查更新");
            // DoAppUpdaterCheck may complete this task at once or later from network callbacks;
            // WaitAppUpdateFinish handles both by polling.
            var task = new AsyncTask();
            DoAppUpdaterCheck(task);
            StartCoroutine(WaitAppUpdateFinish(task));
        }

        //---------------------------------------------------------------------------------------------------
        IEnumerator WaitAppUpdateFinish(ITask task)
        {
            while (task.Status == TaskStatus.TS_PENDING)
            {
                yield return 1;
            }

            // A required store update stops startup here. Other successes proceed the same way.
            if (task.Status == TaskStatus.TS_FAILED)
            {
                // A failure shows one generic message; any text passed to task.Fail is not
                // displayed here.
                FatalError("检查更新：发生异常");
                yield break;
            }

            // The field is read instead of the task's result because only the forced-store case is
            // recorded in it. The optional case goes on like a normal success.
            if (m_appUpdateResult == AppUpdateResult.UpdateFromStore)
            {
                FatalError("检查更新：版本过旧，请前往商店更新");
                yield break;
            }

            OnAppUpdateCheckFinish();

        }
        //---------------------------------------------------------------------------------------------------
        void DoAppUpdaterCheck(AsyncTask task)
        {
            SetText("检查更新");

            // When the app config turns the check off, the task succeeds with Ok and no network
            // request is made.
            if (!ApplicationMgr.Config.DoUpdateCheck)
            {
                Debugs.Log.Application.PrintInfo("App更新检查:根据app配置，不进行更新检查。");
                task.Success(AppUpdateResult.Ok);
                return;
            }

            Debugs.Log.Application.PrintInfo("========App更新检查：开始========");
            var resInfoFilepath = FileVars.AppResInfoFile_Persistent;
            Debugs.Log.Application.PrintInfo("====App更新检查：读取本地resinfo文件====");
            var resInfo2 = new ResInfoFile(resInfoFilepath);

            //--读取当前的resinfo文件
            try
            {
                // A read exception fails the task with code -1 and ends the check before any
                // request.
                resInfo2.ReadCsv();
            }
            catch (Exception ex)
            {
                Debugs.Log.Application.PrintError("读取本地资源信息文件错误,ex={0}", ex.ToString());
                task.Fail(-1, "资源描述文件无法读取，请删除app后重新安装");
                return;
            }

            //--检查模块信息
            if (resInfo2.Version.Version != "1.2.0")
            {
                Debugs.Log.Application.PrintError("资源描述文件中的代码版本号与当前编译代码中的不符合");
                task.Fail(-1, "资源描述文件版本太老，请删除app后重新安装");
                return;
            }


            // The updater is built on the res info file, the updater method id, the analyzer and
            // the shared HTTP RPC and downloader singletons; CDN is set before CheckUpdate runs.
            var appUpdater = new BTUpdater("AppUpdater",
                resInfo2,
                (short)Protocol.MethodId.Updater_App,
                new BTUpdateAnalyzer(),
                Singleton<SolroRel.Net.HttpRpc.HttpRpcManager>.Instance,
                Singleton<SolroRel.Core.Downloader>.Instance,
                null,
                Debugs.Log.Application);
            appUpdater.CDN = SystemVars.CDN;

            Debugs.Log.Application.PrintInfo("====App更新检查：网络请求====");
            appUpdater.CheckUpdate(delegate(BTUpdater sender, UpdateState state, UpdateError error)
            {
                // Any nonzero error fails the task, whatever the state is.
                if (error != 0)
                {
                    Debugs.Log.Application.PrintError("检查更新失败:" + error.ToString());
                    task.Fail(-1);
                    return;
                }

                Debugs.Log.Application.PrintInfo("检查更新成功，结果=" + state.ToString());

                // A state not listed here never completes the task, so WaitAppUpdateFinish keeps
                // polling.
                switch (state)
                {
                    
                    //--强制更新
                    case SolroRel.Updater.UpdateState.US_UPDATE_FROM_STORE:
                        // This is the only place m_appUpdateResult changes; WaitAppUpdateFinish
                        // then stops startup with FatalError.
                        m_appUpdateResult = AppUpdateResult.UpdateFromStore;
                        task.Success(AppUpdateResult.UpdateFromStore);
                        break;

                    //--推荐更新
                    case SolroRel.Updater.UpdateState.US_UPDATRE_FROM_STORE_OPTIONAL:
                        task.Success(AppUpdateResult.UpdateFromStore_Optional);
                        break;

                    //--不需要更新
                    case SolroRel.Updater.UpdateState.US_NOT_CHANGE:
                        task.Success(AppUpdateResult.Ok);
                        break;

                    //--需要更新
                    case SolroRel.Updater.UpdateState.US_UPDATE:
                        Debugs.Log.Application.PrintInfo("====App更新检查：进行更新...====");
                        // The update runs in a nested callback. The task completes only for the
                        // three listed results; any other result leaves it pending.
                        sender.Update(delegate(BTUpdater sender2, UpdateResult updateResult, UpdateError updateError)
                        {
                            switch (updateResult)
                            {
                                case UpdateResult.UR_FAILED:
                                    Debugs.Log.Application.PrintError("更新失败,error=" + updateError.ToString());
                                    task.Fail(-1);
                                    break;
                                case UpdateResult.UR_OK:
                                    Debugs.Log.Application.PrintInfo("====App更新检查：更新成功!====");
                                    task.Success(AppUpdateResult.Ok);
                                    break;
                                case UpdateResult.UR_UPDATE_FROM_STORE_OPTIONAL:
                                    Debugs.Log.Application.PrintInfo("====App更新检查：更新成功!同时有新版本可供选择!====");
                                    task.Success(AppUpdateResult.UpdateFromStore_Optional);
                                    break;

                            }
                        });
                        break;
                }
            });
        }
        //---------------------------------------------------------------------------------------------------
        void OnAppUpdateCheckFinish()
        {
            Debugs.Log.Application.PrintInfo("app更新检查完成！");

            // Finishing this block and calling TaskFinished ends the second chain that
            // LoadStartupAssets counted.
            _progress.FinishBlock((int)ProgressBlock.AppUpdate);
            UpdateProgress();

            SetText("更新检查完毕");
            TaskFinished();
        }




        //-------------------------------------------------------------------------------------
        void InitBeforeEnterHub()
        {
            //--初始化必须的manager
            Debugs.Log.Application.PrintInfo("开始加载App内的资源依赖文件");
            SetText("初始化");

            string path = null;
            // dep.all is read from the persistent path, which the resource copy fills, so this
            // must run after the copy chain.
            path = Path.Combine(FileVars.AppResPath_Persistent, "dep.all");
            try
            {
                Singleton<SolroRel.ABSystem.AssetLoader2>.Instance.LoadDepFile(path);
            }
            catch (Exception ex)
            {
                Debugs.Log.Application.PrintError("加载app的资源依赖文件失败:path={0},ex={1}", path, ex.ToString());
                FatalError("初始化失败,无法读取资源依赖文件");
                return;
            }

            Debugs.Log.Application.PrintInfo("加载App内的资源依赖文件成功！");


            Debugs.Log.Application.PrintInfo("开始加载产品配置文件");
            // A false return stops init with FatalError, before ProductManager or SceneMgr is
            // initialized.
            if(!ProductManager.Instance.LoadConfig())
            {
                Debugs.Log.Application.PrintInfo("加载产品配置文件失败!!");
                FatalError("初始化失败,无法加载产品配置文件");
                return;
            }
            Debugs.Log.Application.PrintInfo("加载产品配置文件成功！");

            //----------
            ProductManager.Instance.Init();
            SceneMgr.Instance.Init();
            

            // 等待后隐藏界面
            StartCoroutine(WaitToHide());

            this._progress.FinishBlock((int)ProgressBlock.AppInit);
            UpdateProgress();

        }

    }
}
