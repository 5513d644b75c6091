/*
 * Turns clicks on three NGUI buttons into three C# events, for English, Chinese and poetry, that
 * other code subscribes to. Each click logs the button's name and raises its event only when it
 * has subscribers.
 */
using System;


using Cyvezo.NGUI;

using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card.UI
{
    public class VoiceBtnUI : UIPanelMonoAbstract
    {
        public GameObject m_englishBtn;
        public GameObject m_chineseBtn;
        public GameObject m_poetryBtn;

        public event Action OnEnglishClick;
        public event Action OnChineseClick;
        public event Action OnPoetryClick;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_englishBtn, OnEnglishBtnClick);
            AddClickHandler(m_chineseBtn, OnChineseBtnClick);
            AddClickHandler(m_poetryBtn, OnPoetryBtnClick);
        }

        protected override void onDestroy()
        {
            // Clearing the events before base cleanup drops this panel's references to every
            // subscriber.
            OnEnglishClick = null;
            OnChineseClick = null;
            OnPoetryClick = null;

            base.onDestroy();
        }

        private void OnEnglishBtnClick(GameObject go)
        {
            this.Log("click" + go.name);
            if (OnEnglishClick != null)
            {
                OnEnglishClick();
            }
        }

        private void OnChineseBtnClick(GameObject go)
        {
            this.Log("click" + go.name);
            if (OnChineseClick != null)
            {
                OnChineseClick();
            }
        }

        private void OnPoetryBtnClick(GameObject go)
        {
            this.Log("click" + go.name);
            if (OnPoetryClick != null)
            {
                OnPoetryClick();
            }
        }
    }
}
