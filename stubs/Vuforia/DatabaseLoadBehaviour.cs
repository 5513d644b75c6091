// Stand-in for Vuforia 6.x's DatabaseLoadBehaviour (the Vuforia SDK is not available here): the part of an AR camera in
// a scene that loads the datasets named in the editor (QCAR/<name>.xml under StreamingAssets) once Vuforia is
// initialised, and activates those also listed to activate. Used by the host's scene table for the dataset test scenes.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class DatabaseLoadBehaviour : MonoBehaviour
    {
        [SerializeField] private List<string> mDataSetsToLoad = new List<string>();
        [SerializeField] private List<string> mDataSetsToActivate = new List<string>();

        private void Start()
        {
            var vb = GetComponentInChildren<VuforiaAbstractBehaviour>() ?? FindObjectOfType<VuforiaAbstractBehaviour>();
            if (vb != null) vb.RegisterVuforiaInitializedCallback(LoadDataSets);
            else Debug.LogError("Vuforia stand-in: DatabaseLoadBehaviour finds no VuforiaBehaviour");
        }

        private void LoadDataSets()
        {
            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            foreach (var name in mDataSetsToLoad)
            {
                var ds = tracker.CreateDataSet();
                if (!ds.Load(name)) continue;
                if (mDataSetsToActivate.Contains(name)) tracker.ActivateDataSet(ds);
            }
        }
    }
}
