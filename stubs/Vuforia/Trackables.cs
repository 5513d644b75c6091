// Stand-in for Vuforia 6.x's trackables (the Vuforia SDK is not available here): Trackable (a target of a loaded
// DataSet), TrackableBehaviour with its Status and event handlers, ImageTargetBehaviour with the IEditor* setters the
// app calls at run time, and the StateManager that binds behaviours to the targets of an activated DataSet. Status
// changes are delivered to the registered ITrackableEventHandlers (registering reports the current status once, as
// status -> same status). Which targets are TRACKED follows what the host shows (HostTracking), while the camera and
// the ObjectTracker run, up to the HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS limit (default 1).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class Trackable
    {
        static int s_nextId;
        internal Trackable(string name, Vector2 size, DataSet dataSet) { Name = name; Size = size; DataSet = dataSet; ID = ++s_nextId; }
        public string Name { get; }
        public int ID { get; }
        internal Vector2 Size { get; }
        internal DataSet DataSet { get; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public interface IEditorTrackableBehaviour { bool SetNameForTrackable(string name); }
    public interface IEditorDataSetTrackableBehaviour : IEditorTrackableBehaviour { bool SetDataSetPath(string dataSetPath); }
    public interface IEditorImageTargetBehaviour : IEditorDataSetTrackableBehaviour
    {
        bool SetAspectRatio(float aspectRatio);
        bool SetHeight(float height);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        // Serialized as Unity's target fields are, so a scene can name the target its behaviour stands for.
        [SerializeField] internal string m_trackableName = "";
        [SerializeField] internal string m_dataSetPath = "";
        internal Trackable m_trackable;
        private Status m_status = Status.UNKNOWN;
        private readonly List<ITrackableEventHandler> m_handlers = new List<ITrackableEventHandler>();

        public string TrackableName => m_trackableName;
        public Trackable Trackable => m_trackable;
        public Status CurrentStatus => m_status;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            m_handlers.Add(handler);
            handler.OnTrackableStateChanged(m_status, m_status);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) => m_handlers.Remove(handler);

        /// <summary>Sets the status and, if it changed, tells every registered handler.</summary>
        internal void SetStatus(Status status)
        {
            if (status == m_status) return;
            var prev = m_status;
            m_status = status;
            foreach (var h in m_handlers.ToArray()) VuforiaAbstractBehaviour.Safe(() => h.OnTrackableStateChanged(prev, status));
        }

        internal void ResetStatusSilently() { m_status = Status.UNKNOWN; }
        internal static bool IsFound(Status s) => s == Status.DETECTED || s == Status.TRACKED || s == Status.EXTENDED_TRACKED;
    }

    public class ImageTargetBehaviour : TrackableBehaviour, IEditorImageTargetBehaviour
    {
        private float m_aspectRatio = -1f, m_height = -1f;

        /// <summary>Width and height in scene units: the values set through IEditorImageTargetBehaviour, else the dataset's.</summary>
        public Vector2 GetSize()
        {
            Vector2 ds = m_trackable != null ? m_trackable.Size : new Vector2(1f, 1f);
            float aspect = m_aspectRatio > 0f ? m_aspectRatio : (ds.x > 0f ? ds.y / ds.x : 1f);
            if (m_height > 0f) return new Vector2(m_height / aspect, m_height);
            return m_trackable != null ? ds : new Vector2(1f, aspect);
        }

        bool IEditorTrackableBehaviour.SetNameForTrackable(string name)
        {
            if (m_trackable != null) return false;
            m_trackableName = name ?? "";
            return true;
        }

        bool IEditorDataSetTrackableBehaviour.SetDataSetPath(string dataSetPath)
        {
            if (m_trackable != null) return false;
            m_dataSetPath = dataSetPath ?? "";
            return true;
        }

        bool IEditorImageTargetBehaviour.SetAspectRatio(float aspectRatio) { m_aspectRatio = aspectRatio; return true; }
        bool IEditorImageTargetBehaviour.SetHeight(float height) { m_height = height; return true; }
    }

    public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour { }

    public class StateManager
    {
        // Behaviours bound to a trackable of some dataset (active or not), in binding order.
        private readonly List<TrackableBehaviour> m_bound = new List<TrackableBehaviour>();

        public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours()
        {
            var list = new List<TrackableBehaviour>();
            foreach (var b in m_bound) if (b != null && b.m_trackable.DataSet.IsActive) list.Add(b);
            return list;
        }

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObjects = true)
        {
            foreach (var b in m_bound.ToArray())
            {
                if (b.m_trackable != trackable) continue;
                m_bound.Remove(b);
                if (b == null) continue;
                if (destroyGameObjects) UnityEngine.Object.Destroy(b.gameObject); else UnityEngine.Object.Destroy(b);
            }
        }

        /// <summary>Binds one behaviour to each target of the dataset being activated: the one already bound to it, else a
        /// free ImageTargetBehaviour in the scene with that name (and that dataset path, or none), else a new one.</summary>
        internal void Bind(DataSet ds)
        {
            m_bound.RemoveAll(b => b == null);
            var scene = UnityEngine.Object.FindObjectsOfType<ImageTargetBehaviour>();
            foreach (var t in ds.GetTrackables())
            {
                TrackableBehaviour b = m_bound.Find(x => x.m_trackable == t);
                if (b == null) b = FindFree(scene, t, ds, true) ?? FindFree(scene, t, ds, false);
                if (b == null)
                {
                    b = new GameObject(t.Name).AddComponent<ImageTargetBehaviour>();
                    Debug.Log("Vuforia stand-in: no behaviour brought for target '" + t.Name + "', created one");
                }
                b.m_trackable = t;
                b.m_trackableName = t.Name;
                b.m_dataSetPath = ds.Path;
                if (!m_bound.Contains(b)) m_bound.Add(b);
                b.ResetStatusSilently();
                b.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
            }
        }

        private TrackableBehaviour FindFree(ImageTargetBehaviour[] scene, Trackable t, DataSet ds, bool samePath)
        {
            foreach (var b in scene)
            {
                if (b == null || b.m_trackableName != t.Name) continue;
                if (b.m_trackable != null && !b.m_trackable.DataSet.IsDestroyed) continue;
                if (samePath ? !DataSet.SamePath(b.m_dataSetPath, ds.Path) : !string.IsNullOrEmpty(b.m_dataSetPath)) continue;
                return b;
            }
            return null;
        }

        /// <summary>On deactivation a found target is reported lost; bindings stay until the behaviours are destroyed.</summary>
        internal void Unbind(DataSet ds)
        {
            foreach (var b in m_bound)
            {
                if (b == null || b.m_trackable.DataSet != ds) continue;
                if (TrackableBehaviour.IsFound(b.CurrentStatus)) b.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
                b.ResetStatusSilently();
            }
        }

        /// <summary>Brings the statuses of the active targets in line with what the host shows, while tracking runs.</summary>
        internal void UpdateStatuses()
        {
            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker == null || !tracker.IsActive || !CameraDevice.Instance.IsStarted) return;
            int max = VuforiaUnity.GetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 1);
            var active = new List<TrackableBehaviour>(GetActiveTrackableBehaviours());
            var tracked = new HashSet<TrackableBehaviour>();
            // Targets already tracked keep their place; others in view follow in the order they were shown.
            foreach (var pass in new[] { true, false })
                foreach (var name in HostTracking.InView)
                    foreach (var b in active)
                        if (b.TrackableName == name && tracked.Count < max && IsFoundNow(b) == pass) tracked.Add(b);
            if (tracked.Count > 0) VuforiaManager.Instance.Owner?.PlaceForTracking();
            foreach (var b in active)
                b.SetStatus(tracked.Contains(b) ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
        }

        private static bool IsFoundNow(TrackableBehaviour b) => TrackableBehaviour.IsFound(b.CurrentStatus);
    }
}
