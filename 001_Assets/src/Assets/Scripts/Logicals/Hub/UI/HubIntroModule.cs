/*
 * Singleton reached through Singleton<HubIntroModule>.Instance; Intro0Panel's jump-out button
 * calls Finish, and Start is the matching entry point.
 */
using UnityEngine;
using Cyvezo.Common;
using Cyvezo.NGUI;
using Assets.Scripts.Logicals.Hub.UI.Tutorials;

namespace Assets.Scripts.Logicals.Hub.UI
{
    class HubIntroModule : Singleton<HubIntroModule>
    {
        private Intro0Panel m_panel_0;

        protected override void OnDestroyInstance()
        {
            base.OnDestroyInstance();
        }

        public void Start()
        {

        }

        public void Finish()
        {
        }
    }
}
