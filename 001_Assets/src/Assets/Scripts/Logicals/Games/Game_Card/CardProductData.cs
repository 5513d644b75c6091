/*
 * Display data for the card game: a tip text and an obtain URL.
 */
namespace Assets.Scripts.Logicals.Games.Game_Card
{
	public class CardProductData
	{
		public string tips;
		public string obtainUrl;
	}
}
