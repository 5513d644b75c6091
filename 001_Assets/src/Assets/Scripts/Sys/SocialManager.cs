/*
 * Share menu of the app. Init creates the platform's share SDK (ISocialSdk); a picture share hands
 * the picture on in SharePicContent and passes the SDK's answer to the callback. UnInit disposes
 * the SDK.
 */
using Assets.Scripts.Sys.Sns;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class SocialManager : Singleton<SocialManager>
    {
        private ISocialSdk m_sdk;

        private SocialManager() { }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_sdk = new global::Scripts.UMeng.WeChatSocialSdk();
        }

        protected override void OnUnInit()
        {
            m_sdk.Dispose();
            m_sdk = null;
            base.OnUnInit();
        }

        /// <summary>
        /// 打开分享图片菜单，结果由callback返回
        /// </summary>
        public void OpenShareMenu_Pic(SocialPlatform[] platforms, Texture2D texture, SharePicContent content, ShareCallback callback)
        {
            Log("分享图片: title={0}, 平台={1}", content.title, string.Join(",", platforms));
            content.texture = texture;
            m_sdk.OpenShareMenu_Pic(platforms, content, callback);
        }
    }
}
