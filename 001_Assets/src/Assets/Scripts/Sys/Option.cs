/*
 * Lists settings with explicit values 0 to 13, each except INVALID tagged with a Description
 * string. Reading that string requires reflection on the enum field.
 */
using System.ComponentModel;

namespace Assets.Scripts.Sys
{
	public enum Option
	{
		INVALID = 0,

		[Description("eye_rest_interval")]
		EYE_REST_INTERVAL = 1,

		[Description("locale")]
		LOCALE = 2,

		[Description("sound")]
		SOUND = 3, // sound effect

		[Description("sound_volume")]
		SOUND_VOLUME = 4,

		[Description("music")]
		MUSIC = 5,

		[Description("music_volume")]
		MUSIC_VOLUME = 6,

		[Description("background_sound")]
		BACKGROUND_SOUND = 7,

		[Description("hud")]
		HUD = 8,

		[Description("graphics_quality")]
		GFX_QUALITY = 9,

		/// <summary>
		/// Mixed case here; the other Description strings are all lowercase.
		/// </summary>
		[Description("has_seen_OP")]
		HAS_SEEN_OP = 10,

		[Description("last_scene_mode")]
		LAST_SCENE_MODE = 11,

		[Description("localtutorialprogress")]
		LOCAL_TUTORIAL_PROGRESS = 12,

		[Description("intro")]
		INTRO = 13
	}
}
