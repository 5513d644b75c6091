/*
 * An IGame that also exposes an AR component through AR.
 */
namespace Assets.Scripts.Logicals.ARplay
{
	public interface IARGame : Games.IGame
	{
		IARComponent AR { get; }
	}
}
