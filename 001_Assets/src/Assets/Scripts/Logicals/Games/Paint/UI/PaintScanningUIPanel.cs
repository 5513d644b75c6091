/*
 * Runs the scanning screen shown before AR resources are ready. onAwake wires the back and help
 * buttons when they exist, hides the success notice, help view and preview button, and shows the
 * panel. OnInitWithParam then reveals the preview button for any parameter other than "auth"; that
 * button pushes the scanning help panel. While the panel is enabled, the ResReady paint state
 * pushes the AR panel on top. Back shows a loading screen, waits a second, stops AR and pops this
 * panel.
 */
using System.Collections;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using EventDispatcher = Cyvezo.Common.EventDispatcher;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    /// <summary>
    /// 涂涂乐扫描界面
    /// </summary>
    class PaintScanningUIPanel : UIPanelMonoAbstract
    {
        private class Names
        {
            public const string BACK_BUTTON = "back_btn";
            public const string HELP_BUTTON = "help_btn";
            public const string PREVIEW_BUTTON = "preview_btn";
            public const string OUTER_BORDER = "outer_border";
            public const string SCAN_SUCCESS_NOTICE = "scan_success_notice";
            public const string HELP_CONTAINER = "help_container";
            public const string LOCK_TEXTURE = "lock_texture";
        }

        UISprite _outerBorder;
        Transform _tScanResultNotice;
        Transform _tHelpContainer;
        Transform _tLockTexture;
        Transform _previewButton;

        protected override void onAwake()
        {
            base.onAwake();

            // Unlike the AR panel, this one skips missing nodes without logging.
            var backBtnTrans = GetNode(Names.BACK_BUTTON);
            if (backBtnTrans != null)
            {
                AddClickHandler(backBtnTrans.gameObject, OnClickBackButton);
            }

            var helpBtnTrans = GetNode(Names.HELP_BUTTON);
            if (helpBtnTrans != null)
            {
                AddClickHandler(helpBtnTrans.gameObject, OnClickHelpButton);
            }

            _outerBorder = this.GetNode<UISprite>(Names.OUTER_BORDER);

            _tScanResultNotice = GetNode(Names.SCAN_SUCCESS_NOTICE);
            if (_tScanResultNotice != null)
            {
                _tScanResultNotice.gameObject.SetActive(false);
            }

            _tHelpContainer = GetNode(Names.HELP_CONTAINER);
            if (_tHelpContainer != null)
            {
                OnEnableHelpView(false);
            }

            _tLockTexture = GetNode(Names.LOCK_TEXTURE);
            if (_tLockTexture != null)
            {
                AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
            }

            _previewButton = GetNode(Names.PREVIEW_BUTTON);
            if (_previewButton != null)
            {
                _previewButton.gameObject.SetActive(false);
            }

            Show(true);
        }

        /// <summary>
        /// Any parameter other than the string "auth", including none, shows the preview button and
        /// wires its click. "auth" keeps the button hidden, which is the opposite of how the AR
        /// panel treats its camera button.
        /// </summary>
        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
            var pageType = param as string;
            if (pageType == null || pageType != "auth")
            {
                _previewButton.gameObject.SetActive(true);
                // This looks up the same node name again, so it resolves to _previewButton.
                var helpBtnTrans = GetNode(Names.PREVIEW_BUTTON);
                if (helpBtnTrans != null)
                {
                    AddClickHandler(helpBtnTrans.gameObject, OnClickPreviewButton);
                }
            }
        }

        /// <summary>
        /// Paint state events are handled only while the panel is enabled. The listener is removed
        /// on disable and on destroy.
        /// </summary>
        protected override void onEnable()
        {
            base.onEnable();

            Subscribe();
        }


        protected override void onDisable()
        {
            UnSubscribe();

            base.onDisable();
        }

        protected override void onDestroy()
        {
            UnSubscribe();

            base.onDestroy();
        }

        #region 与数据层的通信 Methond
        protected void Subscribe()
        {
            EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        protected void OnClickBackButton(GameObject go)
        {
            CyvezoDebug.Log("PaintScanningUI OnClickBackButton");
			StartCoroutine(WaitBack());
        }

        protected void OnClickHelpButton(GameObject go)
        {
            CyvezoDebug.Log("PaintScanningUI OnClickHelpButton");
            OnEnableHelpView(true);
        }

        protected void OnClickCloseHelpButton(GameObject go)
        {
            CyvezoDebug.Log("PaintScanningUI OnClickCloseHelpButton");
            OnEnableHelpView(false);
        }

        protected void OnClickPreviewButton(GameObject go)
        {
            CyvezoDebug.Log("PaintScanningUI OnClickPreviewButton");
            // Pushes the help panel over this one, with "auth" as its parameter.
            Singleton<NGUIManager>.Instance.Push<PaintScanningHelpUIPanel>("Prefabs/UI/Paint/PaintScanningHelpUI", "auth");
        }

        protected void OnEnableHelpView(bool enable)
        {
            _tHelpContainer.gameObject.SetActive(enable);
        }

        /// <summary>
        /// On ResReady the AR panel is pushed on top of this one, and other states are ignored.
        /// </summary>
        protected void OnPaintStateChange(PaintState state)
        {
            switch (state)
            {
                case PaintState.ResReady:
                        {
                            Singleton<NGUIManager>.Instance.Push<PaintARUIPanel>("Prefabs/UI/Paint/PaintARUI");
                        }
                        break;
            }
        }

		/// <summary>
		/// After a one-second wait behind the loading screen, AR stops first and then this panel is
		/// popped. The AR panel's WaitBack navigates first and stops AR afterwards.
		/// </summary>
		IEnumerator WaitBack()
		{
			Singleton<LoadingScreenModule>.Instance.ShowLoading();
			yield return new WaitForSeconds(1F);
			GameUtils.GetCurrentGame<PaintGame>().StopAR();
			Singleton<NGUIManager>.Instance.Pop();
		}
        #endregion
    }
}
