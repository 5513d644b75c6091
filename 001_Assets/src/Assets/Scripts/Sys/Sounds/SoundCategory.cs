/*
 * NONE is -1, so an unset SoundCategory defaults to FX, not NONE.
 */
namespace Assets.Scripts.Sys.Sounds
{
	public enum SoundCategory
	{
		NONE = -1,
		FX = 0,
		MUSIC = 1,
		VO = 2,
		SPECIAL_VO = 3,
		AMBIENCE = 4,
		SPECIAL_MUSIC = 5
	}
}
