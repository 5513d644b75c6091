/*
 * Vuforia back end for ARLoader. CheckBefore caches the ObjectTracker, LoadDataset loads and
 * activates a named dataset, OnLogicalGoLoaded tells each image trackable handler its dataset, and
 * Unload tears down the datasets this loader loaded. Loading tries app resource storage first,
 * falls back to an absolute path, and records each dataset loaded in _loadedDatasets. LoadDataset
 * uses _tracker, which only CheckBefore sets. Results are returned as already completed tasks,
 * failed with code 1 when no dataset could be loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using Cyvezo.Common;
using Cyvezo.ARFramework.Model;
using SolroRel.Core;

namespace Cyvezo.ARFramework.Qualcomm
{
    /// <summary>
    /// 实现了Vuforia SDK的AR数据加载器
    /// </summary>
    public class VuforiaARLoader : ARLoader
    {
        private ObjectTracker _tracker;
        /// <summary>
        /// Only datasets loaded by this instance. Unload walks and then clears this list.
        /// </summary>
        private List<DataSet> _loadedDatasets;

        public VuforiaARLoader(Cyvezo.Common.Logger logger, IARGoLoader loader) 
            : base(logger, loader)
        {
            _loadedDatasets = new List<DataSet>();
        }

        protected override bool CheckBefore()
        {
            ObjectTracker iTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (iTracker == null)
            {
                _logger.PrintError("VuforiaARLoader.CheckBefore() - Vuforia.ObjectTracker==null");
                return false;
            }

            _tracker = iTracker;

            return true;
        }

        protected override void OnLogicalGoLoaded(ARGroup group, TrackableEventHandlerAbstract target)
        {
            // Only VuforiaImageTEH targets are accepted. Any other target is logged and left
            // without a dataset path.
            VuforiaImageTEH iTeh = target as VuforiaImageTEH;
            if (iTeh == null)
            {
                _logger.PrintError("VuforiaARLoader.OnLogicalGoLoaded() - 目标{0}不是一个VuforiaImageTEH",target.name);
                return;
            }

            // The dataset path is set through the IEditorVuforiaImageTEH interface, using the
            // group's DataSet.
            IEditorVuforiaImageTEH editorITeh = iTeh;
            editorITeh.SetDataSetPath(group.DataSet);
        }

        protected override ITask LoadDataset(string datasetName)
        {
            DataSet targetDataSet = null;

            if (DataSet.Exists(datasetName, VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
            {
                _logger.PrintDebug("StreammingAssets中存在AR数据库 {0}",datasetName);
                targetDataSet = _tracker.CreateDataSet();

                float collectTime = Time.realtimeSinceStartup;
                // On a failed load, the created dataset is destroyed so the tracker keeps no empty
                // dataset.
                if (!targetDataSet.Load(datasetName, VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
                {
                    _logger.PrintError("VuforiaARLoader.LoadDataSet() - 从StreammingAssets中加载数据库失败:db={0}", datasetName);
                    _tracker.DestroyDataSet(targetDataSet, true);

                    return AsyncTask.GetFailedTask(1, null);
                }

                _loadedDatasets.Add(targetDataSet);
                float costTime = Time.realtimeSinceStartup - collectTime;
                _logger.PrintDebug("数据库 {0} 加载成功，耗时{1}秒，尝试激活", datasetName,costTime);
                collectTime = Time.realtimeSinceStartup;
                // An activation failure is only logged. The dataset stays in _loadedDatasets and
                // the task still reports finished.
                if (_tracker.ActivateDataSet(targetDataSet))
                {
                    costTime = Time.realtimeSinceStartup - collectTime;
                    _logger.PrintDebug("激活数据库 {0} 成功,耗时{1}秒", datasetName,costTime);
                }
                else
                {
                    _logger.PrintError("AR数据库激活失败:{0}", datasetName);
                }
            }
            else
            {
                _logger.PrintDebug("AR数据库 " + datasetName + " 在app包中(即在StreammingAssets中)不存在, 开始检查扩展目录");

                // The fallback treats the name as an absolute path.
                if (DataSet.Exists(datasetName, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                {
                    _logger.PrintDebug("AR数据库 " + datasetName + " 在扩展目录存在");

                    targetDataSet = _tracker.CreateDataSet();
                    if (!targetDataSet.Load(datasetName, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                    {
                        _logger.PrintError("Failed to load data set {0}.", datasetName);
                        _tracker.DestroyDataSet(targetDataSet, true);
                        targetDataSet = null;
                    }
                    else
                    {
                        _logger.PrintDebug("Loaded dataset at " + datasetName);
                        _loadedDatasets.Add(targetDataSet);
                        if (_tracker.ActivateDataSet(targetDataSet))
                        {
                            _logger.PrintDebug("激活数据库 {0} 成功", datasetName);
                        }
                        else
                        {
                            _logger.PrintError("AR数据库激活失败:{0}", datasetName);
                        }
                    }
                }
                else
                {
                    _logger.PrintDebug("在外部路径 {0} 不存在该ar数据库", datasetName);
                }

                // targetDataSet is still null only if the absolute path did not exist or its load
                // failed.
                if (targetDataSet == null)
                {
                    _logger.PrintError("Unable to find db {0}", datasetName);
                    return AsyncTask.GetFailedTask(1, null);
                }
            }

            return AsyncTask.GetFinishedTask(null);
        }

        /// <summary>
        /// 移除Logical GO和AR数据集
        /// </summary>
        public override void Unload()
        {
            ObjectTracker iTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (iTracker == null)
            {
                _logger.PrintError("VuforiaARLoader.Unload() - Vuforia.ObjectTracker==null");
                return;
            }

            foreach (DataSet dataset in _loadedDatasets)
            {
                bool ret = iTracker.DeactivateDataSet(dataset);
                _logger.PrintInfo("deactive AR数据库 {0}: path='{1}'", ret, dataset.Path);

                // The trackables are copied into a list before DestroyDataSet so their behaviours
                // can still be removed after the dataset is gone.
                List<Vuforia.Trackable> trackables = new List<Vuforia.Trackable>(dataset.GetTrackables());
                ret = iTracker.DestroyDataSet(dataset, false);
                _logger.PrintInfo("DestroyDataSet AR数据库 {0}: path='{1}'", ret, dataset.Path);

                foreach (var trackable in trackables)
                {
                    // The trackable behaviours are destroyed here, one by one, after
                    // DestroyDataSet was called with false.
                    TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(trackable, false);
                }
            }

            // Cleared after the loop, so a second Unload does nothing until new datasets are
            // loaded.
            this._loadedDatasets.Clear();
        }
    }
}
