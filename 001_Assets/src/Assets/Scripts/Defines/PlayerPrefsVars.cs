/*
 * Holds constant key strings, each wrapped in underscores, for stored account, option,
 * time-restriction and hub-index values.
 */
namespace Assets.Scripts.Defines
{
	public static class PlayerPrefsVars
	{
		public const string ACCOUNT = "_AUTH_";
		public const string LOCAL_OPTION = "_options_";
		public const string TIME_RESTRICTION = "_TimeRestriction_";
		public const string HUB_SELECTEDINDEX = "_HUB_SELECTEDINDEX_";
	}
}
