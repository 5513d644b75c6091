/*
 * Static helpers that pass focus and camera-flip requests to the SDK held by the ARManager
 * singleton. A static flag turns tap-to-focus on or off. TapFocusCheck, called each frame,
 * triggers focus when that flag is set and a first touch begins outside the UI. TriggerFocus and
 * ToggleCameraDirection first check that the singleton and its SDK exist; if either is missing
 * they log an error and stop.
 */
using Cyvezo.ARFramework.Model;
using Cyvezo.Common;
using UnityEngine;

namespace Cyvezo.ARFramework
{
    public class ARUtils
    {
        private static bool s_enableTapToFocus = false;

        /// <summary>
        /// 开启单击屏幕自动对焦
        /// </summary>
        public static bool EnableTapToFocus
        {
            get
            {
                return s_enableTapToFocus;
            }
            set
            {
                // Setting the same value returns early, so the on/off message is logged only on a
                // real change.
                if (s_enableTapToFocus == value)
                {
                    return;
                }
                s_enableTapToFocus = value;
                if (s_enableTapToFocus)
                {
                    CyvezoDebug.Log("打开单击自动对焦");
                }
                else
                {
                    CyvezoDebug.Log("关闭单击自动对焦");
                }
            }
        }

        /// <summary>
        /// Must be call in Update
        /// </summary> 
        public static void TapFocusCheck()
        {
            if (s_enableTapToFocus)
            {
                // Only touch index 0 in its Began phase counts, so a finger held down triggers
                // focus once; touches over the UI are ignored.
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began
                    && !UICamera.isOverUI)
                {
                    Singleton<ARManager>.Instance.Sdk.TriggerFocus();
                }
            }
        }


        /// <summary>
        /// 触发对焦
        /// </summary>
        public static void TriggerFocus()
        {
            if (!Singleton<ARManager>.HasInstance)
            {
                CyvezoDebug.LogError("ARUtils.TriggerFocus() - ARManager没有Instance");
                return;
            }

            ARSdk sdk = Singleton<ARManager>.Instance.Sdk;
            if (sdk == null)
            {
                CyvezoDebug.LogError("ARUtils.TriggerFocus() - ARManager的Sdk=null");
                return;
            }

            sdk.TriggerFocus();
        }


        /// <summary>
        /// (手机)翻转摄像头
        /// </summary>
        /// <returns></returns>
        public static bool ToggleCameraDirection()
        {
            if (!Singleton<ARManager>.HasInstance)
            {
                CyvezoDebug.LogError("ARUtils.ToggleCameraDirection() - ARManager没有Instance");
                return false;
            }
            ARSdk sdk = Singleton<ARManager>.Instance.Sdk;
            if (sdk == null)
            {
                CyvezoDebug.LogError("ARUtils.ToggleCameraDirection() - ARManager的Sdk=null");
                return false;
            }
            // True is returned only when the SDK reports that the flip succeeded; a failed flip
            // returns false without logging.
            if (sdk.ToggleCameraDirection())
            {
                CyvezoDebug.Log("ARUtils.ToggleCameraDirection() - 成功");
                return true;
            }
            return false;
        }
    }
}
