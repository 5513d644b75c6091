/*
 * Defines UIRes, a bundle of panel resource paths plus the result panel type, and ScanUI, the base
 * scanning panel that receives it. ScanUI wires optional back, help, help-mask and link buttons,
 * and while enabled it listens for tracking found, lost and resource-ready events. Found and lost
 * are only logged. Resource-ready pushes the panel named by UIRes.result with type
 * UIRes.resultUIType and hands the same UIRes on as its init parameter. Subclasses may replace the
 * event subscription by overriding SubscribeEvents and UnsuscribeEvents.
 */
using System;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.UI
{
    /// <summary>
    /// Passed from panel to panel as the init parameter so each panel knows where the next ones are
    /// loaded from. result and resultUIType together choose the panel that ScanUI pushes;
    /// photoConfirm is read by ScanResultUI.
    /// </summary>
    public class UIRes
    {

        public string scanning;

        public string result;
        public Type resultUIType;

        public string photoConfirm;

    }

    public class ScanUI : UIPanelMonoAbstract
    {
        private GameObject _helpContainer;
        /// <summary>
        /// Protected so subclasses can push their own result panels with it. It stays null until
        /// OnInitWithParam receives a UIRes.
        /// </summary>
        protected UIRes _resPath;
        private UILabel _urlLabel;
        /// <summary>
        /// Link opened by the link button until SetUrl replaces it. The label is filled only by
        /// SetUrl, not from this initial value.
        /// </summary>
        private string _url = "http://www.card-portal.example/cards"; 

        #region 界面操作

        protected override void onAwake()
        {
            base.onAwake();
            var backToMainBtn = GetNode(Names.backToMainBtn);
            if (backToMainBtn != null)
                AddClickHandler(backToMainBtn.gameObject, OnBackToMainBtnClick);

            var helpBtn = GetNode(Names.helpBtn);
            if (helpBtn != null)
                AddClickHandler(helpBtn.gameObject, OnHelpBtnClick);

            var trHelpContainer = GetNode(Names.helpContainer);
            if (trHelpContainer != null)
            {
                _helpContainer = trHelpContainer.gameObject;
                // Help starts hidden, and only when the container exists, because EnableHelpView
                // uses it without a check.
                EnableHelpView(false);
            }

            var helpMask = GetNode(Names.helpMask);
            if (helpMask != null)
                AddClickHandler(helpMask.gameObject, OnHelpCloseBtnClick);

            var btnUrl = GetNode(Names.btn_url);
            if (btnUrl != null)
                AddClickHandler(btnUrl.gameObject, OnUrlClick);

            // The label is optional, and SetUrl skips it when it is missing.
            _urlLabel = GetNode<UILabel>(Names.label_url);
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Subscription follows enablement, so only an enabled scanner reacts to tracking
            // events.
            SubscribeEvents();
        }
        protected override void onDisable()
        {
            UnsuscribeEvents();
            base.onDisable();
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

            var resPath = param as UIRes;
            if (resPath == null)
            {
                // A parameter that is not a UIRes is logged and leaves any earlier _resPath in
                // place.
                LogError("必须提供UIResPath的参数作为初始化");
                return;
            }
            _resPath = resPath;
        }
        #endregion

        #region 绑定事件

        protected virtual void SubscribeEvents()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }

        protected virtual void UnsuscribeEvents()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }
        #endregion

        /// <summary>
        /// Stores the link for OnUrlClick and shows it on the label when one exists. A null or
        /// empty link makes the link button do nothing.
        /// </summary>
        public void SetUrl(string url)
        {
            _url = url;
            if (_urlLabel != null)
            {
                _urlLabel.text = url;
            }
        }

        #region 操作回调
        private void OnBackToMainBtnClick(GameObject go)
        {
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

        private void OnUrlClick(GameObject go)
        {
            if (!string.IsNullOrEmpty(_url))
            {
                Application.OpenURL(_url);
            }
        }

        private void EnableHelpView(bool enable)
        {
            _helpContainer.SetActive(enable);
        }
        #endregion

        #region 绑定器回调
        private void OnTrackingFound(TrackableEventHandlerAbstract target)
        {
            Log("{0} found", target.name);
        }

        private void OnTrackingLost(TrackableEventHandlerAbstract target)
        {
            Log("{0} lost", target.name);
        }

        private void OnTrackingResourceReady(TrackableEventHandlerAbstract target)
        {
            Log("{0} ResourceReady", target.name);
            // Needs a UIRes stored by OnInitWithParam. The non-generic Push takes the panel type
            // from resultUIType at run time and passes the UIRes on, where
            // ScanResultUI.OnInitWithParam picks it up.
            Singleton<NGUIManager>.Instance.Push(_resPath.result, _resPath.resultUIType, _resPath);
        }
        #endregion

        #region 名称

        private class Names
        {
            public const string backToMainBtn = "_backBtn";

            public const string helpBtn = "_helpBtn";

            public const string helpContainer = "_helpContainer";

            public const string helpMask = "_helpMask";

            public const string label_url = "_label_url";

            public const string btn_url = "_btn_url";
        }
        #endregion
    }
}
