/*
 * Gives each product a fixed five-digit code, numbered consecutively from 10000 to 10007. The
 * codes are strings, so compare them as text rather than as numbers.
 */
namespace Assets.Scripts.Defines
{
	public static class ProductVars
	{
		public const string TansuokaCode = "10000";
		public const string QimiaoDongwuyuan = "10001";
		public const string FenlelixCode = "10002";
		public const string StickerCode = "10003";
		public const string SuzhouPapadianCode = "10004";
		public const string CardToPaint = "10005";
		public const string Science = "10006";
		public const string AoGuang = "10007";
	}
}
