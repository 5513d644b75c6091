/*
 * Shows a button that opens the QR scan page through ScanQRCodeModule, and displays the result
 * once the module calls back. Each press clears m_finishCallback, so the previous result stays
 * hidden until the new callback arrives. The label then shows the scanned value on success or the
 * failure text otherwise.
 */
using Assets.Scripts.Logicals.Hub;
using Common;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Test.Scan
{
    class ScanTestEntry : MainThread
    {
        private bool m_finishCallback;
        private string m_qrcode = string.Empty;

        protected override void onAwake()
        {
            base.onAwake();

            m_qrcode = "无";
        }

        void OnGUI()
        {
            if (GUILayout.Button("显示扫描页面", GUILayout.Width(200)))
            {
                m_finishCallback = false;
                Singleton<ScanQRCodeModule>.Instance.ShowScan(callback);
            }

            if(m_finishCallback)
            {
                GUILayout.Label(m_qrcode);
            }

        }

        /// <summary>
        /// Called by the scan module. Setting the flag here makes the next GUI pass draw m_qrcode.
        /// </summary>
        void callback(bool success, string qrcodeValue)
        {
            m_finishCallback = true;
            Log("回调来了,success={0},value={1}", success, qrcodeValue);

            if(success)
            {
                m_qrcode = qrcodeValue;
            }
            else
            {
                m_qrcode = "失败";
            }
        }


    }
}
