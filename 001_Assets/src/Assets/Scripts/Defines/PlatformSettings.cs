/*
 * The app's platform settings, created by ApplicationMgr.CreatePlatformSettings and set up first in
 * ApplicationBase.OnInit.
 */
using UnityEngine;

namespace Assets.Scripts.Defines
{
    public class PlatformSettings : Cyvezo.Common.Platform.PlatformSettings
    {
        protected override void OnInit(object param)
        {
            base.OnInit(param);
            Log("平台={0}, 移动平台={1}", Application.platform, Application.isMobilePlatform);
        }
    }
}
