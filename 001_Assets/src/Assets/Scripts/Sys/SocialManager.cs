/*
 * Share menu of the app. No social SDK (WeChat) is available on this platform, so a share request
 * is logged and answered at once as not shared.
 */
using Assets.Scripts.Sys.Sns;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class SocialManager : Singleton<SocialManager>
    {
        private SocialManager() { }

        /// <summary>
        /// 打开分享图片菜单，结果由callback返回
        /// </summary>
        public void OpenShareMenu_Pic(SocialPlatform[] platforms, Texture2D texture, SharePicContent content, ShareCallback callback)
        {
            Log("分享图片: title={0}, 平台={1}, 图片={2}：没有可用的分享SDK，未分享",
                content != null ? content.title : null, platforms != null ? string.Join(",", platforms) : "", texture != null ? texture.width + "x" + texture.height : "null");
            if (callback != null)
            {
                callback(false, "没有可用的分享平台", SocialPlatform.Unknown);
            }
        }
    }
}
