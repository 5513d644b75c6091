// Stand-in for Vuforia 6.x's TrackerManager, Tracker, ObjectTracker and DataSet (the Vuforia SDK is not available
// here). The ObjectTracker exists while Vuforia is initialised (see VuforiaBehaviour); it creates, loads, activates,
// deactivates and destroys datasets. DataSet.Load reads the dataset's .xml in Vuforia's format (the ImageTarget
// elements: name="…" size="w h"); STORAGE_APPRESOURCE paths are relative to Application.streamingAssetsPath,
// STORAGE_ABSOLUTE paths are used as they are; a missing or unreadable file fails. Activating binds the targets to
// ImageTargetBehaviours (StateManager.Bind).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        private ObjectTracker m_tracker;
        private StateManager m_state = new StateManager();

        /// <summary>Null while Vuforia is not initialised.</summary>
        public T GetTracker<T>() where T : Tracker => VuforiaManager.Instance.Initialized ? m_tracker as T : null;
        public StateManager GetStateManager() => m_state;

        internal void Init() { m_tracker = new ObjectTracker(); m_state = new StateManager(); }
        internal void Deinit() { m_tracker = null; m_state = new StateManager(); }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            IsActive = true;
            TrackerManager.Instance.GetStateManager().UpdateStatuses();
            return true;
        }

        public void Stop() { IsActive = false; }
    }

    public class ObjectTracker : Tracker
    {
        private readonly List<DataSet> m_dataSets = new List<DataSet>();
        private readonly List<DataSet> m_active = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            var ds = new DataSet(this);
            m_dataSets.Add(ds);
            return ds;
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || !m_dataSets.Contains(dataSet) || !dataSet.IsLoaded) return false;
            if (m_active.Contains(dataSet)) return true;
            m_active.Add(dataSet);
            var sm = TrackerManager.Instance.GetStateManager();
            sm.Bind(dataSet);
            sm.UpdateStatuses();
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            if (!m_active.Remove(dataSet)) return false;
            TrackerManager.Instance.GetStateManager().Unbind(dataSet);
            return true;
        }

        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
        {
            if (dataSet == null || !m_dataSets.Contains(dataSet)) return false;
            DeactivateDataSet(dataSet);
            m_dataSets.Remove(dataSet);
            dataSet.IsDestroyed = true;
            if (destroyTrackables)
                foreach (var t in dataSet.GetTrackables()) TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(t, true);
            return true;
        }

        public void DestroyAllDataSets(bool destroyTrackables)
        {
            foreach (var ds in m_dataSets.ToArray()) DestroyDataSet(ds, destroyTrackables);
        }

        public IEnumerable<DataSet> GetDataSets() => m_dataSets.ToArray();
        public IEnumerable<DataSet> GetActiveDataSets() => m_active.ToArray();
        internal bool IsActiveSet(DataSet ds) => m_active.Contains(ds);
    }

    public class DataSet
    {
        private readonly ObjectTracker m_tracker;
        private readonly List<Trackable> m_trackables = new List<Trackable>();
        internal DataSet(ObjectTracker tracker) { m_tracker = tracker; }

        public string Path { get; private set; } = "";
        internal bool IsLoaded { get; private set; }
        internal bool IsDestroyed { get; set; }
        internal bool IsActive => !IsDestroyed && m_tracker.IsActiveSet(this) && TrackerManager.Instance.GetTracker<ObjectTracker>() == m_tracker;

        /// <summary>A name alone means StreamingAssets/QCAR/&lt;name&gt;.xml.</summary>
        public static bool Exists(string name) => Exists(NameToPath(name), VuforiaUnity.StorageType.STORAGE_APPRESOURCE);
        public static bool Exists(string path, VuforiaUnity.StorageType storageType) => File.Exists(FileOf(path, storageType));

        public bool Load(string name) => Load(NameToPath(name), VuforiaUnity.StorageType.STORAGE_APPRESOURCE);

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (IsLoaded || IsDestroyed || string.IsNullOrEmpty(path)) return false;
            string file = FileOf(path, storageType);
            try
            {
                var targets = new List<Trackable>();
                foreach (var e in XDocument.Load(file).Descendants())
                {
                    if (e.Name.LocalName != "ImageTarget") continue;
                    string name = (string)e.Attribute("name");
                    if (string.IsNullOrEmpty(name)) throw new FormatException("ImageTarget without a name");
                    targets.Add(new Trackable(name, ParseSize((string)e.Attribute("size")), this));
                }
                m_trackables.AddRange(targets);
            }
            catch (Exception ex)
            {
                Debug.LogError("Vuforia stand-in: cannot load dataset '" + file + "': " + ex.Message);
                return false;
            }
            Path = path;
            IsLoaded = true;
            return true;
        }

        public IEnumerable<Trackable> GetTrackables() => m_trackables.ToArray();

        private static string NameToPath(string name) => "QCAR/" + name + ".xml";

        private static string FileOf(string path, VuforiaUnity.StorageType storageType) =>
            storageType == VuforiaUnity.StorageType.STORAGE_ABSOLUTE ? path : System.IO.Path.Join(Application.streamingAssetsPath, path);

        private static Vector2 ParseSize(string size)
        {
            var p = (size ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 2) throw new FormatException("bad size '" + size + "'");
            return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
        }

        /// <summary>Same dataset path, allowing one to be a relative tail of the other.</summary>
        internal static bool SamePath(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return false;
            a = a.Replace('\\', '/'); b = b.Replace('\\', '/');
            return a == b || a.EndsWith("/" + b, StringComparison.Ordinal) || b.EndsWith("/" + a, StringComparison.Ordinal);
        }
    }
}
