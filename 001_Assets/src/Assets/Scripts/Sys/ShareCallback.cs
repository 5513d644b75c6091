/*
 * Callback reporting whether a share succeeded, an error message, and the platform used.
 */
using Assets.Scripts.Sys.Sns;

namespace Assets.Scripts.Sys
{
	public delegate void ShareCallback(bool success, string errorMsg, SocialPlatform platform);
}
