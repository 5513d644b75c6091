/*
 * Tutorial panel whose jump-out button, set through the public m_jumpoutBtnGo field, calls
 * HubIntroModule's Finish when clicked.
 */
using UnityEngine;
using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Hub.UI.Tutorials
{
    class Intro0Panel:UIPanelMonoAbstract
    {
        public GameObject m_jumpoutBtnGo;

        protected override void onAwake()
        {
            base.onAwake();

            AddClickHandler(m_jumpoutBtnGo, JumpoutBtnClick);
        }

        private void JumpoutBtnClick(GameObject go)
        {
            Singleton<HubIntroModule>.Instance.Finish();
        }

    }
}
