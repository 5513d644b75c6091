/*
 * Loads Vuforia image-recognition datasets for every group of a play package and activates them on
 * the ObjectTracker. For each group, it first instantiates each trackable's logical resource and
 * collects its TrackableEventHandlerAbstract. It then resolves each dataset name from the app
 * resources, or failing that from the external search roots in order. Progress, error and success
 * are reported only through EventDispatcher events. Every successfully loaded dataset is recorded
 * in one shared list, so Unload can later deactivate and destroy it and its trackable behaviours.
 * The constructor seeds the search roots, and on Android these are two folders under the app's
 * external files directory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;
using Vuforia;
using Assets.Scripts.Logicals.ARplay.Datas;
using Common.Assets;
using Cyvezo.ARFramework;
using Logger = Cyvezo.Common.Logger;

namespace Assets.Scripts.Logicals.ARplay
{
    public class ARDatabaseLoader
    {
        /// <summary>
        /// Search roots, checked in insertion order: platform folders first, then caller additions.
        /// Each root ends with "/", because LoadDataset builds a path by appending the dataset name
        /// directly.
        /// </summary>
        private List<string> m_externalDatasetRoots;
        private Logger m_logger;

        /// <summary>
        /// Holds every dataset whose Load succeeded, including ones whose activation failed; failed
        /// loads are destroyed and never added. It accumulates across LoadDataset calls and is
        /// emptied only by Unload.
        /// </summary>
        private List<DataSet> m_loadedDatasets;

        /// <summary>
        /// The roots list must exist before AddOSSpecificExternalDBSearchDirs runs, because that
        /// method appends to it through AddExternalDatasetSearchDir.
        /// </summary>
        public ARDatabaseLoader(Logger logger)
        {
            m_logger = logger;
            m_externalDatasetRoots = new List<string>();
            AddOSSpecificExternalDBSearchDirs();
            m_loadedDatasets = new List<DataSet>();
        }

        /// <summary>
        /// A null or empty directory is ignored, and a missing trailing slash is appended, so
        /// "/sdcard/db" becomes "/sdcard/db/". Duplicates are not filtered, so the same root can be
        /// checked twice.
        /// </summary>
        public void AddExternalDatasetSearchDir(string searchDir)
        {
            if (!string.IsNullOrEmpty(searchDir))
            {
                if (!searchDir.EndsWith("/"))
                {
                    searchDir += "/";
                }
                m_externalDatasetRoots.Add(searchDir);
            }
        }

        /// <summary>
        /// Although written as a coroutine, it contains only yield break, so all the loading and
        /// every progress event happen in a single MoveNext step.
        /// </summary>
        public IEnumerator LoadDataset(ARPlayPackageRes res)
        {
            List<TrackableEventHandlerAbstract> allTEH = new List<TrackableEventHandlerAbstract>();
            float totalProgress = 0;

            // Both early exits raise only the error event; no success event follows.
            if (!VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                m_logger.Print("ARDatabaseLoader.LoadDataSet() - QCAR尚未Enabled,无法加载数据库");
                EventDispatcher.TriggerEvent("EVENT_ARDBLOAD_ERROR");
                yield break;
            }

            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker == null)
            {
                m_logger.PrintError("ARDatabaseLoader.LoadDataSet() - ObjectTracker==null");
                EventDispatcher.TriggerEvent("EVENT_ARDBLOAD_ERROR");
                yield break;
            }

            var groups = res.GetAllGroups();
            if (groups != null && groups.Count > 0)
            {
                // Each group contributes two half-steps of progress. With 4 groups the offset is
                // 0.25, so the first group reports 0.125 after its handlers and 0.25 after its
                // datasets, reaching about 1.0 at the end. With null or empty groups, no update
                // fires and success carries an empty list.
                float perGroupOffset = 1f / groups.Count;
                for (int i = 0; i < groups.Count; ++i)
                {
                    ARPlayGroupData group = groups[i];
                    var tracks = group.trackableDatas;
                    foreach (var trackData in tracks)
                    {
                        // A resource that fails to load is skipped silently. One without the
                        // handler component is only logged and left out of the result.
                        var trackableObj = AssetLoader.Instance.LoadResourceGo(trackData.logicalFile, true, false);
                        if (trackableObj == null)
                        {
                            continue;
                        }
                        var teh = trackableObj.GetComponent<TrackableEventHandlerAbstract>();
                        if (teh == null)
                        {
                            m_logger.PrintError("ARDatabaseLoader.LoadDataSet() - 加载的逻辑文件 {0}(go={1}) 没有TrackableEventHandlerAbstract组件", trackData.logicalFile, trackableObj.name);
                        }
                        else
                        {
                            allTEH.Add(teh);
                        }
                    }
                    totalProgress += perGroupOffset * 0.5f;
                    EventDispatcher.TriggerEvent("EVENT_ARDBLOAD_UPDATE", totalProgress);
                    foreach (var dbName in group.dataSets)
                    {
                        DataSet dataSet = null;
                        // The app bundle wins: if the name exists there, external roots are never
                        // consulted, even when the bundled load fails.
                        if (DataSet.Exists(dbName, VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
                        {
                            m_logger.PrintDebug("StreammingAssets中存在AR数据库 {0}", dbName);
                            dataSet = tracker.CreateDataSet();
                            float beginLoadT = Time.realtimeSinceStartup;
                            if (!dataSet.Load(dbName, VuforiaUnity.StorageType.STORAGE_APPRESOURCE))
                            {
                                m_logger.PrintError("ARDatabaseLoader.LoadDataSet() - 从StreammingAssets中加载数据库失败:db={0}", dbName);
                                // A failed bundled load is destroyed and not recorded, so Unload
                                // will not touch it.
                                tracker.DestroyDataSet(dataSet, true);
                            }
                            else
                            {
                                // The dataset is recorded before activation, so Unload still
                                // deactivates and destroys it even if activation fails.
                                m_loadedDatasets.Add(dataSet);

                                float loadTime = Time.realtimeSinceStartup - beginLoadT;
                                m_logger.PrintDebug("数据库 {0} 加载成功，耗时{1}秒，尝试激活", dbName, loadTime);

                                beginLoadT = Time.realtimeSinceStartup;
                                if (tracker.ActivateDataSet(dataSet))
                                {
                                    float activeT = Time.realtimeSinceStartup - beginLoadT;
                                    m_logger.PrintDebug("激活数据库 {0} 成功,耗时{1}秒", dbName, activeT);
                                }
                                else
                                {
                                    m_logger.PrintError("AR数据库激活失败:{0}", dbName);
                                }
                            }
                        }
                        else
                        {
                            m_logger.PrintDebug("AR数据库 " + dbName +
                                " 在app包中(即在StreammingAssets中)不存在, 开始检查扩展目录");
                            if (m_externalDatasetRoots.Count == 0)
                            {
                                m_logger.PrintError("AR数据库 {0} 无法在外部扩展目录中找到，因没有设置外部扩展目录", dbName);
                            }
                            else
                            {
                                // The first root where the file exists ends the search through the
                                // break below, even if loading from it fails, so later roots are
                                // not tried.
                                foreach (var externalRoot in m_externalDatasetRoots)
                                {
                                    string fullPath = externalRoot + dbName;
                                    if (DataSet.Exists(fullPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                                    {
                                        dataSet = tracker.CreateDataSet();
                                        if (!dataSet.Load(fullPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                                        {
                                            tracker.DestroyDataSet(dataSet, true);
                                            // Resetting to null lets the check after the loop
                                            // report this failure as well, so one failed load
                                            // produces two error logs.
                                            dataSet = null;
                                            m_logger.PrintError("Failed to load data set {0}.", fullPath);
                                        }
                                        else
                                        {
                                            m_logger.PrintInfo("Loaded dataset at " + fullPath);
                                            m_loadedDatasets.Add(dataSet);
                                            if (tracker.ActivateDataSet(dataSet))
                                            {
                                                m_logger.PrintDebug("激活数据库 {0} 成功", dbName);
                                            }
                                            else
                                            {
                                                m_logger.PrintError("AR数据库激活失败:{0}", dbName);
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        m_logger.PrintDebug("在外部路径 {0} 不存在该ar数据库", fullPath);
                                    }
                                }
                                // The dataset is still null here either when no root contained the
                                // file or when the found file failed to load.
                                if (dataSet == null)
                                {
                                    m_logger.PrintError("Unable to find db {0} in all extended root locations", dbName);
                                }
                            }
                        }
                    }
                    totalProgress += perGroupOffset * 0.5f;
                    EventDispatcher.TriggerEvent("EVENT_ARDBLOAD_UPDATE", totalProgress);
                }
            }

            // Success is raised even when some datasets or handlers failed; it carries only the
            // handlers that were found.
            EventDispatcher.TriggerEvent("EVENT_ARDBLOAD_SUCCESS", allTEH);
        }

        private void AddOSSpecificExternalDBSearchDirs()
        {
            // Only Android gets default roots. Elsewhere the list stays empty unless a caller adds
            // roots, so any dataset not in the bundle hits the no-roots error.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment");
                AndroidJavaObject joEnvironment = jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
                string externalDir = joEnvironment.Call<string>("getAbsolutePath");

                AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                string pkgName = joActivity.Call<string>("getPackageName");

                // With an external directory of "/storage/emulated/0" and package name p, this
                // adds "/storage/emulated/0/Android/data/p/files/". That path already ends in "/",
                // so no extra slash is appended.
                AddExternalDatasetSearchDir(externalDir + "/Android/data/" + pkgName + "/files/");
                AddExternalDatasetSearchDir(externalDir + "/Android/data/" + pkgName + "/files/QCAR/");
            }
        }

        /// <summary>
        /// If no ObjectTracker exists, the list is still cleared without destroying anything.
        /// </summary>
        public void Unload()
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker != null)
            {
                //卸载已经加载但没有被销毁的数据库
                foreach (var dataset in m_loadedDatasets)
                {
                    tracker.DeactivateDataSet(dataset);
                    // The trackables are copied before DestroyDataSet so the loop below does not
                    // read them from a dataset that has already been destroyed.
                    List<Trackable> destroyTrackables = new List<Trackable>(dataset.GetTrackables());
                    tracker.DestroyDataSet(dataset, false);
                    foreach (var trackable in destroyTrackables)
                    {
                        // Removes the scene behaviours tied to each trackable of the destroyed
                        // dataset.
                        TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(trackable, false);
                    }
                }
            }
            // Clearing unconditionally makes a second Unload a no-op.
            m_loadedDatasets.Clear();
        }
    }
}
