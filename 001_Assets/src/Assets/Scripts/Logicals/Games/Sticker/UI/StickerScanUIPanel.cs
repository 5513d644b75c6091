/*
 * Drives the sticker scanning screen up to the point where a result is shown. On wake it looks up
 * child nodes by name, binds the back, help and lock-background clicks, and sets the starting
 * look: only the normal border is visible, and the help view and success notice are hidden. While
 * the panel is enabled it listens for three tracking events from EventDispatcher. A lost target
 * switches to the failure border. A target whose result resource is ready becomes a
 * StickerScanInfo, switches to the success border and pushes the scan result panel. Listeners are
 * added in onEnable and removed in both onDisable and onDestroy.
 */
using UnityEngine;
using DG.Tweening;

using Cyvezo.Common;
using Common.Assets;
using Cyvezo.NGUI;

using Cyvezo.ARFramework;
using Cyvezo.Common.Utilities;

using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Logicals.Games.UI;
using Assets.Scripts.Logicals.Games.Sticker.ResultObjects;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    /// <summary>
    /// 扫描到出结果为止的界面调度
    /// </summary>
    internal class StickerScanUIPanel : UIPanelMonoAbstract
    {
        #region 二级对象名
        /// <summary>
        /// GetNode finds children by these names, so they must match the child names in the panel
        /// prefab; a name that is not found leaves that control unbound or that border unset.
        /// </summary>
        private class Names
        {
            public const string BACK_BUTTON = "back_btn";//返回按钮
            public const string HELP_BUTTON = "help_btn";//打开帮助文档按钮
            public const string SCAN_SUCCESS_NOTICE = "scan_success_notice";//扫描成功后显示
            public const string HELP_CONTAINER = "help_container";//帮助文档容器
            public const string LOCK_TEXTURE = "lock_texture";//锁定背景，供玩家点击关闭帮助文档
            public const string SCAN_NORMAL = "scan_outer_border_normal";//正常状态屏幕镂空的背景
            public const string SCAN_FAILURE = "scan_outer_border_failure";//失败状态的屏幕镂空
            public const string SCAN_SUCCESS = "scan_outer_border_success";//成功状态屏幕镂空的背景
        }
        #endregion

        /// <summary>
        /// Selects which border OnScanResult shows. NONE, like any value not listed, falls into the
        /// default branch, which hides all three borders.
        /// </summary>
        private enum ScanResult
        {
            NORMAL,
            SUCCESS,
            FAILURE,
            NONE
        }

        private UISprite _outerBorder;

        private Transform _tScanResultNotice;

        private Transform _tHelpContainer;
        private Transform _tLockTexture;

        /// <summary>
        /// At most one of these three borders is active after any OnScanResult call; each branch
        /// sets all three explicitly.
        /// </summary>
        private Transform _scanBorderNormal;
        private Transform _scanBorderFailure;
        private Transform _scanBorderSuccess;

        private bool bAuth;

        /// <summary>
        /// Caches child nodes and sets the starting state once. Every lookup is null-checked, so a
        /// missing child skips only its own setup.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            #region Get Instance

            Transform tTemp = GetNode(Names.BACK_BUTTON);
            if (tTemp != null)
            {
                AddClickHandler(tTemp.gameObject, OnClickBackButton);
            }

            tTemp = GetNode(Names.HELP_BUTTON);
            if (tTemp != null)
            {
                AddClickHandler(tTemp.gameObject, OnClickHelpButton);
            }

            _tScanResultNotice = GetNode(Names.SCAN_SUCCESS_NOTICE);
            if (_tScanResultNotice != null)
            {
                _tScanResultNotice.gameObject.SetActive(false);
            }

            _tHelpContainer = GetNode(Names.HELP_CONTAINER);
            if (_tHelpContainer != null)
            {
                // The null check above matters because OnEnableHelpView uses the field directly.
                OnEnableHelpView(false);
            }

            _tLockTexture = GetNode(Names.LOCK_TEXTURE);
            if (_tLockTexture != null)
            {
                // This background is the only place wired to close the help view.
                AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
            }

            _scanBorderNormal = GetNode(Names.SCAN_NORMAL);
            if (_scanBorderNormal != null)
            {
                _scanBorderNormal.gameObject.SetActive(true);
            }
            _scanBorderFailure = GetNode(Names.SCAN_FAILURE);
            if (_scanBorderFailure != null)
            {
                _scanBorderFailure.gameObject.SetActive(false);
            }
            _scanBorderSuccess = GetNode(Names.SCAN_SUCCESS);
            if (_scanBorderSuccess != null)
            {
                _scanBorderSuccess.gameObject.SetActive(false);
            }
            #endregion
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Listeners are active only while the panel is enabled; each re-enable subscribes
            // again, and onDisable removes them.
            Subscribe();
        }
        protected override void onDisable()
        {
            UnSubscribe();
            base.onDisable();
        }

        protected override void onDestroy()
        {
            // Removing the listeners here as well covers destruction without a preceding disable.
            UnSubscribe();
            base.onDestroy();
        }

        #region private func

        #region -监听-
        protected void Subscribe()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }
        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResourceReady);
        }
        #endregion

        #region -点击-
        protected void OnClickBackButton(GameObject go)
        {
            CyvezoDebug.Log("ARMagicScanUIPanel OnClickBackButton");
            // Exits the whole game, not just this panel.
            GameUtils.ExitGame();
        }

        protected void OnClickHelpButton(GameObject go)
        {
            CyvezoDebug.Log("ARMagicScanUIPanel OnClickHelpButton");
            OnEnableHelpView(true);
        }

        protected void OnClickCloseHelpButton(GameObject go)
        {
            CyvezoDebug.Log("ARMagicScanUIPanel OnClickCloseHelpButton");
            OnEnableHelpView(false);
        }

        #endregion

        #region -识别-
        /// <summary>
        /// Only logs. The border changes when the resource is ready, in OnTrackingResourceReady,
        /// not when the target is found.
        /// </summary>
        private void OnTrackingFound(TrackableEventHandlerAbstract target)
        {
            Log("{0} found", target.name);
        }

        private void OnTrackingLost(TrackableEventHandlerAbstract target)
        {
            Log("{0} lost", target.name);
            // The empty StickerScanInfo only fills the parameter; the FAILURE branch of
            // OnScanResult does not read it.
            OnScanResult(ScanResult.FAILURE, new StickerScanInfo());
        }

        /// <summary>
        /// Builds the data handed to the result panel: the sticker handler, a type chosen from the
        /// concrete result object class, the trackable name, and the screen name derived from it.
        /// </summary>
        private void OnTrackingResourceReady(TrackableEventHandlerAbstract target)
        {
            Log("{0} resource ready", target.name);
            StickerScanInfo info = new StickerScanInfo();
            info.current = target as StickerTEH;
            // Example: a Sticker_HabitResultObj gives BEHAVIOR. A result object of neither class
            // leaves type at its default value.
            if (target.ResultObject is Sticker_CognitionResultObj)
            {
                info.type = StickerType.COGNITION;
            }
            else if (target.ResultObject is Sticker_HabitResultObj)
            {
                info.type = StickerType.BEHAVIOR;
            }

            info.trackableName = (target as StickerTEH).TrackableName;
            // The screen name is looked up through the running StickerGame's AR component, so this
            // handler depends on the current game being a StickerGame.
            info.screenName = GameUtils.GetCurrentGame<StickerGame>().AR.GetScreenName(info.trackableName);
            OnScanResult(ScanResult.SUCCESS, info);
        }
        #endregion

        #region -帮助文档-
        private void OnEnableHelpView(bool enable)
        {
            // true comes from the help button; false comes from onAwake and from the lock texture
            // click.
            _tHelpContainer.gameObject.SetActive(enable);
        }
        #endregion

        #region -扫描结果-
        /// <summary>
        /// Sets the border visibility for the given result. Only SUCCESS does more: it pushes
        /// StickerScanResultUIPanel from its prefab path and passes the scan info as the panel
        /// parameter.
        /// </summary>
        private void OnScanResult(ScanResult ret, StickerScanInfo data)
        {
            switch (ret)
            {
                case ScanResult.NORMAL:
                    {
                        _scanBorderNormal.gameObject.SetActive(true);
                        _scanBorderFailure.gameObject.SetActive(false);
                        _scanBorderSuccess.gameObject.SetActive(false);
                    }
                    break;
                case ScanResult.SUCCESS:
                    {
                        _scanBorderNormal.gameObject.SetActive(false);
                        _scanBorderFailure.gameObject.SetActive(false);
                        _scanBorderSuccess.gameObject.SetActive(true);

                        NGUIManager.Instance.Push<StickerScanResultUIPanel>("Prefabs/UI/Sticker/StickerScanResultUI", data);
                    }
                    break;
                case ScanResult.FAILURE:
                    {
                        _scanBorderNormal.gameObject.SetActive(false);
                        _scanBorderFailure.gameObject.SetActive(true);
                        _scanBorderSuccess.gameObject.SetActive(false);
                    }
                    break;
                default:
                    {
                        _scanBorderNormal.gameObject.SetActive(false);
                        _scanBorderFailure.gameObject.SetActive(false);
                        _scanBorderSuccess.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        #endregion

        #endregion
    }
}
