/*
 * Static helpers that load, activate, deactivate and unload Vuforia datasets on the ObjectTracker.
 * Each public method fetches the tracker from TrackerManager and returns early if it is missing.
 * Datasets are identified by path through Find, a substring match. Each activation change is
 * wrapped in a tracker stop and start only when the tracker was running, so its running state
 * comes out the same. LoadDataSet reuses a dataset that is already loaded and can chain into
 * ActivateDataSet, and UnloadDataSet deactivates before destroying.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Cyvezo.ARFramework.Qualcomm
{
    /// <summary>
    /// 高通AR SDK工具类
    /// </summary>
    internal class Utilities
    {
        /// <summary>
        ///  Activates the data set at the given path.
        ///  The path should be the relative to the StreamingAssets/QCAR directory.
        /// </summary>
        /// <param name="datasetPath"></param>
        public static void ActivateDataSet(string datasetPath)
        {
            Vuforia.DataSet dataset = null;

            Vuforia.ObjectTracker imageTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            // Returns without action if ObjectTracker does not exist.
            if (imageTracker == null)
            {
                return;
            }
            // An already active dataset is left as is. The loaded list is checked next, because
            // only a loaded dataset can be activated.
            IEnumerable<Vuforia.DataSet> activeDataSets = imageTracker.GetActiveDataSets();
            dataset = Find(activeDataSets, datasetPath);
            if (dataset != null)
            {
                Debug.LogWarning(string.Format("需要激活的DataSet {0} 已经在激活列表中，激活取消", datasetPath));
                return;
            }

            IEnumerable<Vuforia.DataSet> loadedDataSets = imageTracker.GetDataSets();
            dataset = Find(loadedDataSets, datasetPath);
            if (dataset == null)
            {
                Debug.Log(string.Format("需要激活的DataSet {0} 在已加载的列表中不存在，激活取消", datasetPath));
                return;
            }

            // The running state is recorded so the tracker is restarted afterwards only if it was
            // running before, even when activation fails.
            bool activated = imageTracker.IsActive;
            if (activated)
            {
                imageTracker.Stop();  // stop the tracker so that we can add the new dataset
            }

            if (!imageTracker.ActivateDataSet(dataset))
            {
                Debug.LogError(string.Format("激活Dataset {0} 失败，原因未知", datasetPath));
            }

            if (activated)
            {
                imageTracker.Start();
            }
        }

        /// <summary>
        ///  Deactivates the data set at the given path.
        ///  The path should be the relative to the QCAR directory
        ///  (e.g. generated-01/android/xxxx.xml).
        /// </summary>
        /// <param name="datasetPath"></param>
        public static void DeactivateDataSet(string datasetPath)
        {
            Vuforia.ObjectTracker imageTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            if (imageTracker == null)
            {
                return;
            }

            // The running state is read before the lookup. The tracker is stopped and restarted
            // only when a matching active dataset is actually found.
            bool activated = imageTracker.IsActive;
            IEnumerable<Vuforia.DataSet> activeDataSets = imageTracker.GetActiveDataSets();
            Vuforia.DataSet dataset = Find(activeDataSets, datasetPath);
            if (dataset != null)
            {
                // Logged as success before DeactivateDataSet runs. A failure is reported
                // separately below.
                Debug.Log(string.Format("反激活名为 {0} 的Dataset成功", datasetPath));

                if (activated)
                {
                    imageTracker.Stop();  // stop the tracker so that we can remove the dataset
                }

                if (!imageTracker.DeactivateDataSet(dataset))
                {
                    Debug.LogError(string.Format("反激活Dataset {0} 失败，原因未知", datasetPath));
                }

                if (activated)
                {
                    imageTracker.Start();
                }
            }
            else
            {
                Debug.Log(string.Format("在已激活的列表中未找到需要反激活的Dataset, 其名为 {0}", datasetPath));
            }
        }

        /// <summary>
        ///  Creates new DataSet from given path/storage type, 
		///  they load it, and optionally activate it
        /// </summary>
        public static Vuforia.DataSet LoadDataSet(string path, Vuforia.VuforiaUnity.StorageType storageType, bool active)
        {
            Vuforia.ObjectTracker imageTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            if (imageTracker == null)
            {
                Debug.LogError("LoadDataSet失败，ImageTracker= null");
                return null;
            }
            IEnumerable<Vuforia.DataSet> loadedDataSets = imageTracker.GetDataSets();
            Vuforia.DataSet dataset = null;
            // An already loaded dataset is returned as is, and is still activated if requested.
            // This makes repeat calls with the same path harmless.
            dataset = Find(loadedDataSets, path);
            if (dataset != null)
            {
                Debug.LogWarning(string.Format("Dataset加载错误：ImageTracker下已存在该dataset {0}，无需加载", path));
            }
            else
            {
                if (!Vuforia.DataSet.Exists(path, storageType))
                {
                    Debug.LogError(string.Format("DataSet加载失败:不存在目标DataSet，type = {0},path = {1}", storageType, path));
                    return null;
                }

                // CreateDataSet allocates the dataset before Load. A failed load must destroy it
                // so no empty dataset stays registered with the tracker.
                dataset = imageTracker.CreateDataSet();
                if (!dataset.Load(path, storageType))
                {
                    Debug.LogError(string.Format("DataSet加载失败:type={0},path={1}", storageType, path));
                    imageTracker.DestroyDataSet(dataset, true);
                    return null;
                }

                Debug.Log(string.Format("DataSet加载成功:type={0},path={1}", storageType, path));
            }
            
            if (active)
            {
                // Activation looks the dataset up again by its full Path through Find, not by the
                // path argument.
                ActivateDataSet(dataset.Path);
            }

            return dataset;
        }

        /// <summary>
        ///  Creates new DataSet from given file name from StreamingAssets/QCAR stoarge,
		///  then load it, and optionally activate it
        /// </summary>
        public static Vuforia.DataSet LoadDataSet(string name, bool active)
        {
            // Same flow as the overload above, but Exists and Load are called with only the name.
            Vuforia.ObjectTracker imageTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            if (imageTracker == null)
            {
                Debug.LogError("LoadDataSet失败，ImageTracker= null");
                return null;
            }

            IEnumerable<Vuforia.DataSet> loadedDataSets = imageTracker.GetDataSets();
            Vuforia.DataSet dataset = null;
            dataset = Find(loadedDataSets, name);
            if (dataset != null)
            {
                Debug.LogWarning(string.Format("Dataset加载错误：ImageTracker下已存在该dataset {0}，无需加载", name));
            }
            else
            {
                if (!Vuforia.DataSet.Exists(name))
                {
                    Debug.LogError(string.Format("DataSet加载失败: StreamingAssets/QCAR/下不存在名为 {0} 的DataSet", name));
                    return null;
                }
                
                dataset = imageTracker.CreateDataSet();
                if (!dataset.Load(name))
                {
                    Debug.LogError(string.Format("DataSet加载失败:name={0},StreamingAssets/QCAR/下", name));
                    imageTracker.DestroyDataSet(dataset, true);
                    return null;
                }

                Debug.Log(string.Format("DataSet加载成功:StreamingAssets/QCAR/下 名为{0}", name));
            }

            if (active)
            {
                ActivateDataSet(dataset.Path);
            }

            return dataset;
        }

        /// <summary>
        ///  Unloads the given dataset object after deactivating it. If
        ///  an object is destroyed and its dataset is not unloaded,
        ///  memory leaks can result.
        /// </summary>
        public static void UnloadDataSet(Vuforia.DataSet dataset, bool destroyTrackables)
        {
            Vuforia.ObjectTracker imageTracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
            if (imageTracker == null)
            {
                return;
            }

            // Deactivation runs first because the dataset is destroyed immediately afterwards.
            // destroyTrackables is passed straight to DestroyDataSet.
            DeactivateDataSet(dataset.Path);
            imageTracker.DestroyDataSet(dataset, destroyTrackables);
        }

         /// <summary>
         /// Returns the first dataset whose Path contains the given string, or null. For example,
         /// "Stones" would match a path ending in "StonesAndChips.xml", so a short name can match a
         /// different dataset that contains it.
         /// </summary>
         private static Vuforia.DataSet Find(IEnumerable<Vuforia.DataSet> dataSets, string path)
        {
            foreach (var dataSet in dataSets)
            {
                if( dataSet.Path.Contains( path ) )
                {
                    return dataSet;
                }
            }

            return null;
        }
    }
}
