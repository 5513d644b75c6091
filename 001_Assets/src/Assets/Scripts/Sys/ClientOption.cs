/*
 * Client setting keys numbered implicitly from ClientVersion 0; inserting a member renumbers every
 * later one.
 */
namespace Assets.Scripts.Sys
{
	public enum ClientOption
	{
		ClientVersion,

		INVALID,

		SOUND,
		MUSIC,
		SOUND_VOLUME,
		MUSIC_VOLUME,
		HUD,
		HAS_SEEN_OP,
		GFX_QUALITY,

		LOCALE,

		LAST_SCENE_MODE,

		BACKGROUND_SOUND,

		LOCAL_TUTORIAL_PROGRESS,

		INTRO,

		EYE_REST_INTERVAL
	}
}
