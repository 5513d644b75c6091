/*
 * NGUI panel that shows an AR start-up error text set through SetContent. Its back button is wired
 * in onAwake and forwards clicks to OnBackBtnClick. A click does nothing when no handler is
 * subscribed.
 */
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay.UI
{
    public class ARInitErrorUI : UIPanelMonoAbstract
    {
        public GameObject m_backBtnGo;

        public UILabel m_label;

        public event Action OnBackBtnClick;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_backBtnGo, BackBtnClick);
        }

        public void SetContent(string text)
        {
            m_label.text = text;
        }

        private void BackBtnClick(GameObject go)
        {
            if (OnBackBtnClick != null)
            {
                OnBackBtnClick();
            }
        }
    }
}
