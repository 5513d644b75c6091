/*
 * Shows the card game's scanning screen with back and help buttons, an obtain-link tips panel and
 * a hidden trial panel. While enabled it listens for tracking events. Found and lost events are
 * only logged, and a resource-ready event pushes CardScanResultUI on top of this panel.
 */
using Assets.Scripts.Logicals.ARplay.UI;
using Assets.Scripts.Sys;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card.UI
{
    /// <summary>
    /// 【AR扫描界面】
    /// </summary>
    internal class CardScanUI : UIPanelMonoAbstract
    {
        private class Names
        {
            public const string backToMainBtn = "_backBtn";
            public const string helpBtn = "_helpBtn";

            public const string helpContainer = "_helpContainer";
            public const string helpMask = "_helpMask";
            public const string getCardTips = "_GetCardTipsUI";
            public const string trialPanel = "_trialUI";
        }

        private GameObject m_helpContainer;

        /// <summary>
        /// Looked up on each access. onAwake checks it and its Data for null before using the
        /// obtain link.
        /// </summary>
        private CardGame Game
        {
            get
            {
                return GameUtils.GetCurrentGame<CardGame>();
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            //退出按钮
            Transform backBtn = GetNode(Names.backToMainBtn);
            if (backBtn != null)
            {
                AddClickHandler(backBtn.gameObject, OnBackToMainBtnClick);
            }
            //帮助按钮
            Transform helpBtn = GetNode(Names.helpBtn);
            if (helpBtn != null)
            {
                AddClickHandler(helpBtn.gameObject, OnHelpBtnClick);
            }

            //帮助容器
            Transform helpContainer = GetNode(Names.helpContainer);
            if (helpContainer != null)
            {
                m_helpContainer = helpContainer.gameObject;
                EnableHelpView(false);
            }
            //帮助关闭
            Transform helpMask = GetNode(Names.helpMask);
            if (helpMask != null)
            {
                AddClickHandler(helpMask.gameObject, OnHelpCloseBtnClick);
            }

            //初始化AR识别时的提示UI
            GetCardTipsUI tipsUI = GetNode<GetCardTipsUI>(Names.getCardTips);
            // The tips panel is shown with the obtain link when one is set and hidden otherwise.
            // If the game or its data is missing, the panel is left untouched.
            if (tipsUI != null && Game != null && Game.Data != null)
            {
                if (!string.IsNullOrEmpty(Game.Data.obtainUrl))
                {
                    tipsUI.Init(Game.Data.obtainUrl);
                    tipsUI.Show(true);
                }
                else
                {
                    tipsUI.Show(false);
                }
            }

            TrialPanel trialUI = GetNode<TrialPanel>(Names.trialPanel);
            if (trialUI != null)
            {
                // The trial panel is hidden when the screen is created.
                trialUI.Show(false);
            }

        }

        protected override void onEnable()
        {
            base.onEnable();
            // Subscribed while enabled and removed in onDisable, so events that arrive while the
            // panel is disabled are not handled here.
            SubscribeEvents();
        }

        protected override void onDisable()
        {
            base.onDisable();
            UnsuscribeEvents();
        }

        private void SubscribeEvents()
        {
            // Each of the three events carries the trackable handler that raised it.
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }

        private void UnsuscribeEvents()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }

        private void OnBackToMainBtnClick(GameObject go)
        {
            // Pops this panel before exiting the game.
            Singleton<NGUIManager>.Instance.Pop();
            GameUtils.ExitGame();
        }

        private void OnHelpBtnClick(GameObject go)
        {
            EnableHelpView(true);
        }

        private void OnHelpCloseBtnClick(GameObject go)
        {
            EnableHelpView(false);
        }

        private void EnableHelpView(bool enable)
        {
            // m_helpContainer is set only when the help container node exists in onAwake.
            m_helpContainer.SetActive(enable);
        }

        private void OnTrackingFound(TrackableEventHandlerAbstract target)
        {
            // Found and lost are only logged here; the result panel waits for the resource-ready
            // event.
            Log("{0} found", target.name);
        }

        private void OnTrackingLost(TrackableEventHandlerAbstract target)
        {
            Log("{0} lost", target.name);
        }

        private void OnTrackingResourceReady(TrackableEventHandlerAbstract target)
        {
            Log("{0} ResourceReady", target.name);
            // Pushes the result panel each time this event arrives while the scan panel is
            // enabled.
            Singleton<NGUIManager>.Instance.Push<CardScanResultUI>("Prefabs/UI/Card/CardScanResultUI", null);
        }
    }

}
