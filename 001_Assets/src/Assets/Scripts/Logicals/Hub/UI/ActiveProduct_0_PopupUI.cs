/*
 * Animated popup for a product with no usable activation code, offering trial, activation by QR
 * scan, a shop link and two ways to close. Every choice hides the popup: the hide animation plays,
 * and once it ends the object is deactivated and m_onClosedCallback runs. That lets activation
 * open the scanner only after the popup is gone. A successful scan shows the progress view and
 * sends ActiveProduct with the scanned value, and the callback reports the outcome to that view.
 */
using Assets.Scripts.Sys.Net;
using SolroRel.Net.HttpRpc;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// 无激活码时候的下拉框，可购买、激活、试用
    /// </summary>
    public class ActiveProduct_0_PopupUI : UIPanelMonoAbstract
    {
        public GameObject m_activeBtnGo;
        public GameObject m_tryBtnGo;
        public GameObject m_buyUrlGo;
        public GameObject m_closeBtnGo;
        public GameObject m_maskGo;
        public Animation m_animation;
        public string m_showAni;
        public string m_hideAni;

        private string m_targetProductCode;
        /// <summary>
        /// Runs once the hide animation ends; only the activate button sets it, and the scan step
        /// or a new show clears it.
        /// </summary>
        private Action m_onClosedCallback;
        private Coroutine m_hideCoroutine;
        private Action _onTryClickCallback;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_activeBtnGo, OnActiveBtnClick);
            AddClickHandler(m_tryBtnGo, OnTryBtnClick);
            AddClickHandler(m_buyUrlGo, OnBuyUrlClick);
            AddClickHandler(m_maskGo, OnMaskClick);
            AddClickHandler(m_closeBtnGo, OnCloseClick);

            // Autoplay is turned off and the popup is hidden here, so nothing appears until
            // HubScene calls Show(true).
            m_animation.playAutomatically = false;
            Show(false);
        }

        public void Init(string productCode, Action onTryClick)
        {
            m_targetProductCode = productCode;
            _onTryClickCallback = onTryClick;
        }

        protected override void OnShow(bool show)
        {
            if(show)
            {
                // The hide path deactivates the object, so showing must reactivate it before the
                // show animation plays.
                gameObject.SetActive(true);
                if (m_hideCoroutine != null)
                {
                    StopCoroutine(m_hideCoroutine);
                    m_hideCoroutine = null;
                }
                m_onClosedCallback = null;
                m_animation.Play(m_showAni);
            }
            else
            {
                m_animation.Play(m_hideAni);
                m_hideCoroutine = StartCoroutine(WaitHideAniFinish());
            }
        }

        private IEnumerator WaitHideAniFinish()
        {
            Log("等待{0}秒后关闭", m_animation[m_hideAni].length);
            // The wait matches the hide clip's length. For example, a 0.4-second clip deactivates
            // the popup and runs the close callback 0.4 seconds after Show(false).
            yield return new WaitForSeconds(m_animation[m_hideAni].length);
            m_hideCoroutine = null;
            gameObject.SetActive(false);
            Log("关闭");
            if(m_onClosedCallback != null)
            {
                m_onClosedCallback();
            }
        }

        private void OnActiveBtnClick(GameObject go)
        {
            // The callback is set before hiding so the scanner opens only once the hide animation
            // finishes.
            m_onClosedCallback = ShowScanAfterClose;
            Show(false);
        }

        private void ShowScanAfterClose()
        {
            // Cleared first, so a later close through the mask, close or trial buttons does not
            // reopen the scanner.
            m_onClosedCallback = null;

            Log("进入激活页面");
            ScanQRCodeModule module = Singleton<ScanQRCodeModule>.Instance;
            module.ShowScan(ScanActiveQRCodeCallback);
        }

        private void OnTryBtnClick(GameObject go)
        {
            // Unlike activation, trial runs its callback at once without waiting for the
            // animation; HubScene passes a callback that starts the game.
            Show(false);
            Log("进入试用场景");
            if (_onTryClickCallback != null)
            {
                _onTryClickCallback();
            }
        }

        private void OnMaskClick(GameObject go)
        {
            Show(false);
        }

        private void OnBuyUrlClick(GameObject go)
        {
            Show(false);
            Application.OpenURL("https://shop.example");
        }

        private void OnCloseClick(GameObject go)
        {
            Show(false);
        }

        private void ScanActiveQRCodeCallback( bool success, string qrcodeValue)
        {
            Log("扫描回调收到：success={0}, qrCode ={1}", success, qrcodeValue);
            // A cancelled or failed scan does nothing further; the popup is already hidden.
            if (success)
            {
                var scene = Singleton<SceneMgr>.Instance.Current as HubScene;
                RequestActiveProductUIView ui = scene.GetRequestActiveView();
                ui.Show(true);
                Singleton<NetManager>.Instance.UserApi.ActiveProduct(m_targetProductCode, qrcodeValue, ActiveProductCallback);
            }
        }

        private void ActiveProductCallback(bool success, string error)
        {
            // Same reporting as the has-code panel: success or the server's error message goes to
            // the cached progress view.
            var scene = Singleton<SceneMgr>.Instance.Current as HubScene;
            RequestActiveProductUIView ui = scene.GetRequestActiveView();
            if(success)
            {
                ui.OnSuccess();
            }
            else
            {
                ui.OnFail(error);
            }
        }
    }
}
