/*
 * Treats the TRACKED, DETECTED and EXTENDED_TRACKED Vuforia statuses as found; every other status
 * counts as not found.
 */
using UnityEngine;
using Vuforia;

namespace Cyvezo.ARFramework.Qualcomm
{
    public static class Extensions
    {
        public static bool IsTrackingFound(this TrackableBehaviour.Status status)
        {
            return status == TrackableBehaviour.Status.TRACKED
                    || status == TrackableBehaviour.Status.DETECTED
                    || status == TrackableBehaviour.Status.EXTENDED_TRACKED;
        }
    }
}
