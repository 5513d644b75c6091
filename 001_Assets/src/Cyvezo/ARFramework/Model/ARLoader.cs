using SolroRel.Core;
using Cyvezo.Common;
using Cyvezo.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Cyvezo.ARFramework.Model
{
    /// <summary>
    /// AR资源加载器
    /// 加载一个ARRes资源包
    /// </summary>
    public abstract class ARLoader
    {
        /// <summary>
        /// ARLoader.LoadCompleteHandler s的回调
        /// </summary>
        /// <param name="loadedList"></param>
        /// <param name="success"></param>
        /// <param name="error"></param>
        public delegate void LoadCompleteHandler(List<TrackableEventHandlerAbstract> loadedList, bool success, string error);

        /// <summary>
        /// 日志
        /// </summary>
        protected Cyvezo.Common.Logger _logger;
        /// <summary>
        /// 加载计时器
        /// </summary>
        private Stopwatch _watch;
        /// <summary>
        /// 当前加载任务
        /// </summary>
        protected AsyncTask<List<TrackableEventHandlerAbstract>> _task;

        /// <summary>
        /// ARLoader 加载完的s列表
        /// </summary>
        private List<TrackableEventHandlerAbstract> _loadedList = new List<TrackableEventHandlerAbstract>();

        /// <summary>
        /// 实际加载 Tracking Prefab 的加载器
        /// </summary>
        private IARGoLoader _goLoader;

        /// <summary>
        /// 加载完成的回调
        /// </summary>
        private LoadCompleteHandler _callback;

        /// <summary>
        /// 当前加载进度 
        /// </summary>
        private float _progress;
        /// <summary>
        /// ARRes每加载一个ARGroup需要2个进度增量。这是每加载完该一组需要的进度增量
        /// </summary>
        private float _perGroupProgress;
        /// <summary>
        /// 剩余组数。组都加载完时会==0
        /// </summary>
        private int _groupCountLeft;
        /// <summary>
        /// 有组加载失败（识别go任务整体失败或数据库加载失败）
        /// </summary>
        private bool _failed;

        /// <summary>
        /// 储存对要加载目标的ARRes包的引用(其实是ARGroup)。
        /// </summary>
        private ARRes _resToLoad;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="loader"></param>
        public ARLoader(Cyvezo.Common.Logger logger, IARGoLoader loader)
        {
            // The logger is used on every path, including early failures, so it must not be null.
            _logger = logger;
            _goLoader = loader;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="resToLoad"></param>
        /// <returns></returns>
        public ITask<List<TrackableEventHandlerAbstract>> Load(ARRes resToLoad)
        {
            // Each call replaces _task, so progress from an earlier load still running reports
            // into the newest task.
            AsyncTask<List<TrackableEventHandlerAbstract>> task = new AsyncTask<List<TrackableEventHandlerAbstract>>();
            _task = task;
            this.Load(resToLoad, (loadedList, success, error) =>
                {
                    if (!success)
                    {
                        // Error code 1 with an empty message; the callback's error text is not
                        // passed on.
                        task.Fail(1, string.Empty);
                        _task = null;
                    }
                    else
                    {
                        // Returns the list of this load only; the next load starts a new one.
                        task.Success(_loadedList);
                        _task = null;
                    }
                });
            return task;
        }

        /// <summary>
        /// 得到一个AR资源包，使其加载。
        /// lessons learned:
        /// AR默认加载后自启动。只需调用一次,
        /// native那边没有 "再次加载"功能
        /// 该组都object的Awake()和 Start()都已调用
        /// </summary>
        /// <param name="resToLoad"></param>
        public void Load(ARRes resToLoad, LoadCompleteHandler callback)
        {
            // Kept so CheckIsFinished can log the package name at the end.
            _resToLoad = resToLoad; // store
            _progress = 0f;
            _failed = false;
            _loadedList = new List<TrackableEventHandlerAbstract>();

            // Each failed precondition calls back synchronously with success false and a null
            // list.
            if (!Singleton<ARManager>.HasInstance
                || Singleton<ARManager>.Instance.Sdk == null)
            {
                _logger.PrintError("ARLoader.Load()错误：ARManager无实例或无Sdk设置");
                callback(null, false, string.Empty);
                return;
            }

            if (!Singleton<ARManager>.Instance.Sdk.IsEnabled)
            {
                _logger.PrintError("ARLoader.Load() - AR尚未Enabled,无法加载数据库");
                callback(null, false, string.Empty);
                return;
            }

            if (!CheckBefore())
            {
                _logger.Print("ARLoader.Load() - CheckBefore失败,无法加载数据库");
                callback(null, false, string.Empty);
                return;
            }


            // Started before the groups are queued, so the total time includes the one-second
            // waits in each group.
            _watch = new Stopwatch();
            _watch.Start();


            List<ARGroup> groups = resToLoad.Groups;
            // All groups load at the same time as separate coroutines. Each adds half a share of
            // progress after its prefabs and half after its dataset. Example: 4 groups give 0.125
            // per step.
            if (groups != null && groups.Count > 0)
            {
                // Set only on this branch; the empty-group branch calls the callback directly.
                _callback = callback;
                _perGroupProgress = 1f / groups.Count;
                _groupCountLeft = groups.Count;

                foreach (var group in groups)
                {
                    MainThread.Instance.StartCoroutine(_LoadGroupCoroutine(group));
                }
            }
            else
            {
                // 没有group需要加载,直接返回
                callback(_loadedList, true, null);
            }
        }

        /// <summary>
        /// 加载一个组：先加载识别go,再加载AR数据库
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private IEnumerator _LoadGroupCoroutine(ARGroup group)
        {
            // Waits one second before requesting the prefabs.
            _logger.PrintInfo("ARLoader.Load() - 开始加载组'{0}'", group.Name);
            yield return new WaitForSeconds(1);

            // Every prefab in the group is queued before any of them is waited on.
            TaskWaiter wt = new TaskWaiter(true);
            foreach (var item in group.Targets)
            {
                // load tracking prefab
                wt.AddTask(_goLoader.LoadGo(item.PrefabFilePath));
            }

            TaskStatus st;
            while ((st = wt.Check()) == TaskStatus.TS_PENDING)
            {
                yield return 1;
            }

            // If the waiter fails as a whole, the group counts as finished but failed, so the
            // completion callback reports failure once the last group is done.
            if (st != TaskStatus.TS_FINISHED)
            {
                _logger.PrintError("ARLoader.Load() - 组'{0}'进行加载识别go的任务失败", group.Name);
                _failed = true;
                CheckIsFinished();
                yield break;
            }

            foreach (ITask<GameObject> task in wt.Tasks)
            {
                // A single bad prefab is skipped and the rest of the group still loads.
                if (task.Status != TaskStatus.TS_FINISHED)
                {
                    _logger.PrintError("ARLoader.Load() - 组'{0}':加载go失败,go path={1},error={2}",group.Name, task.Name, task.Message); 
                    continue;
                }

                var go = task.Result;
                if (go == null)
                {
                    _logger.PrintError("ARLoader.Load() - 组'{0}':加载go返回null,go path={1}", group.Name ,task.Name);
                    continue;
                }

                // 应当是带有TrackableEventHandlerAbstract。
                var event_handler = go.GetComponent<TrackableEventHandlerAbstract>();
                if (event_handler == null)
                {
                    _logger.PrintError("ARLoader.Load() - 加载的识别go'{0}'对象错误:没有TrackableEventHandlerAbstract组件 ", go.name);
                    continue;
                }

                // Added before the dataset loads, so handlers can be in the list even if their
                // dataset then fails.
                _loadedList.Add(event_handler);
                // 子类处理追踪对象逻辑建立后的处理
                OnLogicalGoLoaded(group, event_handler);
            }

            // 加载识别go完毕,增加进度
            _progress += _perGroupProgress * 0.5f;
            SetProgress(_progress);

            _logger.PrintInfo("ARLoader.Load() - 组'{0}'go加载完毕，开始加载AR数据库'{1}'", group.Name, group.DataSet);
            yield return new WaitForSeconds(1);// wait for a while ...

            // 加载数据库
            var datasetTask = LoadDataset(group.DataSet);

            while (datasetTask.Status == TaskStatus.TS_PENDING)
            {
                yield return 1;
            }

            // A dataset failure also counts the group down, and the whole load then reports failure.
            if (datasetTask.Status != TaskStatus.TS_FINISHED)
            {
                _logger.PrintError("ARLoader.Load() - 组{0}:加载数据库失败,path = {1} ", group.Name, group.DataSet);
                _failed = true;
                CheckIsFinished();
            }
            else
            {
                _progress += _perGroupProgress * 0.5f;
                SetProgress(_progress);
                _logger.PrintInfo("ARLoader.Load() - 组'{0}'加载AR数据库完成！ 该组的加载完成！", group.Name);

                CheckIsFinished();
            }
        }

        /// <summary>
        /// assertion:go and database are ready in trackable event handler 
        /// </summary>
        /// <param name="group"></param>
        /// <param name="target"></param> 
        protected virtual void OnLogicalGoLoaded(ARGroup group, TrackableEventHandlerAbstract target)
        {
        }

        /// <summary>
        /// 检查是否已经加载完毕全部
        /// </summary>
        private void CheckIsFinished()
        {
            // Each completed group counts down by one; the callback fires only when the last of
            // them reaches zero.
            _groupCountLeft--;
            if (_groupCountLeft == 0)
            {
                _watch.Stop();

                _logger.PrintInfo("ARLoader.Load() - 资源包{0}:加载完毕,总耗时:{1}秒", _resToLoad.Name, _watch.Elapsed.TotalSeconds);

                _callback(_loadedList, !_failed, _failed ? "有组加载失败" : null);
            }
        }

        /// <summary>
        /// Ignored when no ITask wrapper exists, as with the callback-only overload.
        /// </summary>
        private void SetProgress(float progress)
        {
            if (_task != null)
                _task.Progress = progress;
        }

        /// <summary>
        /// 检查当前条件是否满足执行加载目标数据集的条件
        /// </summary>
        /// <returns></returns>
        protected abstract bool CheckBefore();

        // for concrete subclasses

        /// <summary>
        /// 实现加载逻辑
        /// </summary>
        /// <param name="datasetName"></param>
        /// <returns></returns>
        protected abstract ITask LoadDataset(string datasetName);

        /// <summary>
        /// 清除之前加载的AR资源
        /// </summary>
        public abstract void Unload();
    }
}
