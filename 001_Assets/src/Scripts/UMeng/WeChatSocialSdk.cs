/*
 * The app's share SDK for the WeChat platforms (ISocialSdk): it hands the picture of a share to the
 * WeChat share SDK (here its stand-in, stubs/WeChat) for the first listed platform and passes the
 * SDK's answer on with that platform.
 */
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sns;
using WeChat;

namespace Scripts.UMeng
{
    public class WeChatSocialSdk : ISocialSdk
    {
        public void Dispose()
        {
        }

        public void OpenShareMenu_Link(SocialPlatform[] platforms, ShareLinkContent content, ShareCallback callback)
        {
            callback(false, "不支持分享链接", SocialPlatform.Unknown);
        }

        public void OpenShareMenu_Pic(SocialPlatform[] platforms, SharePicContent content, ShareCallback callback)
        {
            SocialPlatform platform = platforms[0];
            WeChatShare.Scene scene = platform == SocialPlatform.WeChatTimeline ? WeChatShare.Scene.Timeline
                : platform == SocialPlatform.WeChatFav ? WeChatShare.Scene.Favorite : WeChatShare.Scene.Session;
            WeChatShare.SharePicture(scene, content.texture, content.title, (success, error) => callback(success, error, platform));
        }
    }
}
