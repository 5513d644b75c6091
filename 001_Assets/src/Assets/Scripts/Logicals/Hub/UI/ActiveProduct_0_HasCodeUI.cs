/*
 * Confirmation panel for redeeming an activation code that still has uses left on this device.
 * HubScene calls Init before Show; Init stores the product and code and writes the remaining count
 * into the label. OK hides the panel, shows the scene's request-progress view and sends
 * ActiveProduct. The callback then reports success or the error to that same view, found again
 * through the current HubScene.
 */
using Assets.Scripts.Sys.Net;
using SolroRel.Net.HttpRpc;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// 有激活码时的确认面板
    /// </summary>
    public class ActiveProduct_0_HasCodeUI : UIPanelMonoAbstract
    {
        /// <summary>
        /// NGUI colour markup: the count replacing {0} appears in red and the surrounding text in
        /// black.
        /// </summary>
        private const string FORMAT = "[000000]该产品的激活码还有[-][f44444]{0}[-][000000]次可用，是否对当前设备进行激活[-]";

        public GameObject m_okBtnGo;
        public GameObject m_cancelBtnGo;
        public GameObject m_labelGo;
        private UILabel m_label;

        private string m_productCode;
        private string m_qrcode;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_okBtnGo, OnOkClick);
            AddClickHandler(m_cancelBtnGo, OnCancelClick);
            // The label is fetched here, so Init relies on onAwake having already run.
            m_label = m_labelGo.GetComponent<UILabel>();
        }

        public void Init(string productCode, int leftCount, string qrcode)
        {
            m_productCode = productCode;
            m_qrcode = qrcode;
            m_label.text = string.Format(FORMAT, leftCount);
        }

        private void OnOkClick(GameObject go)
        {
            Show(false);
            var scene = Singleton<SceneMgr>.Instance.Current as HubScene;
            RequestActiveProductUIView ui = scene.GetRequestActiveView();
            ui.Show(true);
            Singleton<NetManager>.Instance.UserApi.ActiveProduct(m_productCode, m_qrcode, ActiveProductCallback);
        }

        private void OnCancelClick(GameObject go)
        {
            Show(false);
        }

        /// <summary>
        /// The progress view is fetched again rather than kept in a field; the scene's getter
        /// returns its cached instance.
        /// </summary>
        private void ActiveProductCallback( bool success, string error)
        {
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
