// Host entry of the Vuforia stand-in (no Vuforia API): the host's `show <target>` / `hide <target>` put a target in
// front of the camera or take it away. The active targets with that name then report TRACKED / NOT_FOUND to their
// registered ITrackableEventHandlers at once if the camera and the ObjectTracker run (else when they run again), and
// within the HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS limit (a target beyond it is tracked once another is hidden).
// A target shown before its dataset is active is tracked when the dataset is activated.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public static class HostTracking
    {
        private static readonly List<string> s_inView = new List<string>();
        static HostTracking() { EngineHost.OnReset += () => s_inView.Clear(); }

        /// <summary>Names of the targets in view, in the order they were shown.</summary>
        internal static IEnumerable<string> InView => s_inView;

        /// <summary>Shows the target; false if no active target has that name (it still counts as in view).</summary>
        public static bool Show(string targetName)
        {
            if (!s_inView.Contains(targetName)) s_inView.Add(targetName);
            return Apply(targetName);
        }

        /// <summary>Hides the target; false if no active target has that name.</summary>
        public static bool Hide(string targetName)
        {
            s_inView.Remove(targetName);
            return Apply(targetName);
        }

        private static bool Apply(string targetName)
        {
            var sm = TrackerManager.Instance.GetStateManager();
            bool any = false;
            foreach (var b in sm.GetActiveTrackableBehaviours()) any |= b.TrackableName == targetName;
            if (!any)
            {
                Debug.LogWarning("Vuforia stand-in: no active target named '" + targetName + "'");
                return false;
            }
            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker == null || !tracker.IsActive || !CameraDevice.Instance.IsStarted)
                Debug.Log("Vuforia stand-in: camera or tracker stopped, '" + targetName + "' is reported when they run again");
            sm.UpdateStatuses();
            return true;
        }
    }
}
