/*
 * Share targets; Unknown is 0, the rest are three WeChat destinations.
 */
namespace Assets.Scripts.Sys.Sns
{
	public enum SocialPlatform
	{
		Unknown,
		WeChatSession,
		WeChatTimeline,
		WeChatFav,
	}
}
