/*
 * Wraps the ZXing scanner as a singleton. The constructor subscribes to the plugin's result and
 * cancel events once. ShowScan stores a single callback and starts a scan: a result calls it with
 * true and the scanned text, and a cancel calls it with false and an empty string. Each ShowScan
 * replaces the earlier callback, so only the latest caller hears about any scan.
 */
using Cyvezo.Common;
using ZXing.Unity3d;

namespace Assets.Scripts.Logicals.Hub
{
    /// <summary>
    /// 调用安卓的扫描器，扫描激活码
    /// </summary>
    public class ScanQRCodeModule : Singleton<ScanQRCodeModule>
    {
        /// <summary>
        /// 扫描请求回调
        /// </summary>
        /// <param name="success">是否成功扫描</param>
        /// <param name="qrcodeValue">扫描的字符串内容</param>
        public delegate void ScanRequestDelegate(bool success, string qrcodeValue);

        /// <summary>
        /// 安卓扫描调用完毕后的回调
        /// </summary>
        private ScanRequestDelegate m_androidCallbak;

        private ScanQRCodeModule()
        {
            ZXingPlugin.Instance.OnResult += new ZXingPlugin.OnResultHandler(zxing_OnResult);
            ZXingPlugin.Instance.OnCanceled += new System.Action(zxing_OnCanceled);
        }

        private void zxing_OnCanceled()
        {
            if (m_androidCallbak != null)
            {
                m_androidCallbak.Invoke(false, string.Empty);
            }
        }

        private void zxing_OnResult(string qrCode)
        {
            if (m_androidCallbak != null)
            {
                m_androidCallbak.Invoke(true, qrCode);
            }
        }

        protected override void OnDestroyInstance()
        {
            // Clears the plugin when the singleton instance is destroyed.
            ZXingPlugin.Clear();
            base.OnDestroyInstance();
        }

        public void ShowScan(ScanRequestDelegate callback)
        {
            m_androidCallbak = callback;
            ZXingPlugin.Instance.Scan();
        }
    }
}
