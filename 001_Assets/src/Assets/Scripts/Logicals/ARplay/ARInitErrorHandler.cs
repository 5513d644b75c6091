/*
 * Listens for the tracking engine's start-up error callback on the same GameObject, turns the
 * error code into a Chinese message, logs it and shows it on an error screen. The screen is loaded
 * on the first failure, and its back button switches the scene manager to Hub mode. The screen and
 * the callback registration both belong to this object's lifetime and are released in onDestroy. A
 * later failure reuses the same screen instead of loading another.
 */
using Assets.Scripts.Logicals.ARplay.UI;
using Common.Assets;
using Cyvezo.Common;
using UnityEngine;
using Vuforia;

namespace Assets.Scripts.Logicals.ARplay
{

    public class ARInitErrorHandler : MonoAbstract
    {
        private VuforiaAbstractBehaviour m_behavior;
        private ARInitErrorUI m_ui;

        protected override void onAwake()
        {
            base.onAwake();

            // The behaviour must sit on the same GameObject; without it no callback is registered
            // and the handler never reacts.
            m_behavior = GetComponent<VuforiaAbstractBehaviour>();
            if (m_behavior == null)
            {
                LogError("必须含有VuforiaAbstractBehaviour组件");
                return;
            }

            // Paired with the unregister in onDestroy so the engine holds no reference to a
            // destroyed handler.
            m_behavior.RegisterVuforiaInitErrorCallback(OnVuforiaInitializationError);
        }

        protected override void onDestroy()
        {
            if (m_ui != null)
            {
                // Unsubscribe before destroying the screen so its button can no longer call into
                // this handler.
                m_ui.OnBackBtnClick -= OnBackBtnClick;
                Destroy(m_ui.gameObject);
                m_ui = null;
            }
            if (m_behavior != null)
            {
                m_behavior.UnregisterVuforiaInitErrorCallback(OnVuforiaInitializationError);
                m_behavior = null;
            }

            base.onDestroy();
        }

        private void OnVuforiaInitializationError(VuforiaUnity.InitError initError)
        {
            // The callback can report success too; returning here keeps the error screen from
            // appearing.
            if (initError == VuforiaUnity.InitError.INIT_SUCCESS)
                return;

            string errorCode = CreateErrorText(initError);
            LogError("Vuforia 初始化失败: " + errorCode);

            // Loaded only once; repeated errors just replace the text on the existing screen.
            if (m_ui == null)
            {
                m_ui = Singleton<AssetLoader>.Instance.LoadResourceGo<ARInitErrorUI>("AR/ARInitErrorUI", true, false);
                m_ui.OnBackBtnClick += OnBackBtnClick;
            }

            m_ui.SetContent(errorCode);
            // A UIView starts hidden, so the screen is shown explicitly.
            m_ui.Show(true);

        }

        private void OnBackBtnClick()
        {
            Singleton<SceneMgr>.Instance.SetNextMode(SceneMgr.Mode.Hub);
        }

        /// <summary>
        /// Maps each known error code to a fixed message, starting from string.Empty.
        /// </summary>
        private string CreateErrorText(VuforiaUnity.InitError initError)
        {
            string errorCode = string.Empty;
            switch (initError)
            {
                case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
                    errorCode = "初始化AR失败：此设备不具备外部硬件读取功能";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
                    errorCode = "初始化AR失败：该App key与此产品不符";
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
                    errorCode = "初始化AR失败：此App key已被取消而无法使用，请联系我们";
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
                    errorCode = "初始化AR失败：无法连上服务器。请稍后重试";
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
                    errorCode = "初始化AR失败：无网络连接，请确保已联网";
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
                    errorCode = "初始化AR失败：无效App key.请联系我们";
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
                    errorCode = "初始化AR失败：App key is missing.请联系我们";
                    break;
                // Camera-access errors and any unlisted code keep the empty text, which is still
                // logged and passed to the screen.
                case VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS:
                    break;

                case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                    errorCode = "初始化AR失败：设备不支持";
                    break;

                case VuforiaUnity.InitError.INIT_ERROR:
                    errorCode = "初始化AR失败：未知错误";
                    break;
                default:
                    break;
            }
            return errorCode;
        }
    }
}
