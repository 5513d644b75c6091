/*
 * Groups text strings into categories; INVALID is first, so it is the default 0.
 */
namespace Assets.Scripts.Defines
{
	public enum StringCategory
	{
		INVALID,
		GLOBAL,
		GLUE,
		GAMEPLAY,
		TUTORIAL,
		MISSION
	}
}
