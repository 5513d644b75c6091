/*
 * Retains the AssetBundleManager bundle named by bundleName when the object wakes and releases it
 * when the object is destroyed.
 */
using UnityEngine;

namespace SolroRel.ABSystem
{
    public class GameObjectTracker : MonoBehaviour {

        public string bundleName;

	    void Awake () {
            this.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            // Nothing is retained if the name matches no loaded bundle.
            if (bundleName != null)
            {
                SolroRel.ABSystem.Model.AssetBundleInfo bundle = AssetBundleManager.Instance.GetBundleInfo(bundleName);
                if (bundle != null)
                {
                    bundle.Retain(this);
                }
            }
	    }
    	
	    void OnDestroy () {
            if(bundleName != null)
            {
                SolroRel.ABSystem.Model.AssetBundleInfo bundle = AssetBundleManager.Instance.GetBundleInfo(this.bundleName);
                if (bundle != null)
                {
                    bundle.Release(this);
                }
            }
        }
    }
}
