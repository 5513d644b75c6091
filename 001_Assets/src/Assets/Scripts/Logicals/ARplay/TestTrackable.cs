/*
 * Vuforia trackable listener used for tests. It registers with the TrackableBehaviour on its own
 * GameObject when enabled and unregisters when disabled. Status changes become found or lost
 * transitions. While a target is found, its GameObject name is shown in a shared Text and
 * tap-to-focus is turned off. On loss the label shows "-0-" and tap-to-focus is turned back on.
 */
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 测试AR目标监听器
    /// </summary>
    public class TestTrackable : MonoAbstract, ITrackableEventHandler
    {
        public delegate void OnTrackStateChangeHandler(TestTrackable sender, bool found);

        private TrackableBehaviour m_TrackableBehavior;
        /// <summary>
        /// Static, so every instance writes to one label. The first instance to wake looks it up by
        /// the object name "Text".
        /// </summary>
        private static  Text s_uiText;

        private bool m_trackingFound = false;

        #region ITrackableState

        void ITrackableEventHandler.OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            base.Log(string.Format("TrackableStateChange:from = {0}, to = {1}", previousStatus, newStatus));

            // A change from UNKNOWN to UNKNOWN is ignored. Every other pair becomes either a found
            // or a lost transition.
            if (previousStatus == TrackableBehaviour.Status.UNKNOWN && newStatus == TrackableBehaviour.Status.UNKNOWN)
                return;

            if (newStatus.IsTrackingFound())
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }
        #endregion

        public bool IsTrackFound
        {
            get
            {
                return this.m_trackingFound;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();

            if (s_uiText == null)
            {
                s_uiText = GameObject.Find("Text").GetComponent<Text>();
            }

            m_TrackableBehavior = GetComponent<TrackableBehaviour>();
            // The flag starts true, so a first found event returns early without updating the
            // label. The first lost event does pass through, setting "-0-" and enabling
            // tap-to-focus.
            m_trackingFound = true;
        }

        protected override void onStart()
        {
            base.onStart();
        }

        protected override void onEnable()
        {
            base.onEnable();

            // A Unity object converts to false when it is missing or destroyed. A GameObject with
            // no TrackableBehaviour therefore never registers.
            if (m_TrackableBehavior)
            {
                m_TrackableBehavior.RegisterTrackableEventHandler(this);
            }
        }

        protected override void onDisable()
        {
            base.onDisable();

            if (m_TrackableBehavior)
            {
                m_TrackableBehavior.UnregisterTrackableEventHandler(this);
            }
        }

        private void OnTrackingFound()
        {
            if (m_trackingFound)
                return;

            // Found is ignored only when an ARManager exists with an SDK whose tracking is
            // inactive. With no manager or no SDK, the check passes.
            if (Singleton<Cyvezo.ARFramework.ARManager>.HasInstance && Singleton<Cyvezo.ARFramework.ARManager>.Instance.Sdk != null && !Singleton<Cyvezo.ARFramework.ARManager>.Instance.Sdk.IsTrackActive())
            {
                return;
            }

            Log("Tracking Found");
            m_trackingFound = true;
            s_uiText.text = gameObject.name;

            ARUtils.EnableTapToFocus = false;
        }

        private void OnTrackingLost()
        {
            // The guard makes repeated lost events do nothing until a found has been recorded.
            if (!m_trackingFound)
                return;

            Log("Tracking Lost");
            m_trackingFound = false;
            s_uiText.text = "-0-";

            ARUtils.EnableTapToFocus = true;
        }
    }
}
