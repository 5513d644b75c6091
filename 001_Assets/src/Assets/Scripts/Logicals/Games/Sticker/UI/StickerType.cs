/*
 * Classifies stickers; UNKNOWN is 0, so it is the default value.
 */
namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
	public enum StickerType
	{
		UNKNOWN = 0,
		COGNITION,
		BEHAVIOR
	}
}
