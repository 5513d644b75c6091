/*
 * Two kinds of music track: Music is 0, Ambience is 1.
 */
namespace Assets.Scripts.Sys.Sounds
{
	public enum MusicTrackType
	{
		Music = 0,
		Ambience = 1
	}
}
