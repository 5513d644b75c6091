/*
 * Opens link or picture share menus for given platforms, reporting via ShareCallback; also
 * disposable.
 */
namespace Assets.Scripts.Sys.Sns
{
	public interface ISocialSdk
	{
		void Dispose();

		void OpenShareMenu_Link(SocialPlatform[] platforms, ShareLinkContent content, ShareCallback callback);

		void OpenShareMenu_Pic(SocialPlatform[] platforms, SharePicContent content, ShareCallback callback);
	}
}
