/*
 * A test entry with a single button that calls PlatformSettings.DestroyInstance. onStart only
 * defers to the base entry.
 */
using UnityEngine;
using Common;
using Cyvezo.Common.Platform;

namespace Assets.Scripts.Test
{
    class Test : Assets.Scripts.Test.AppEntryForTest
    {

        protected override void onStart()
        {
            base.onStart();
        }

        void OnGUI()
        {
            if (GUILayout.Button("Destroy"))
            {
                PlatformSettings.DestroyInstance();
            }
        }
    }
}
