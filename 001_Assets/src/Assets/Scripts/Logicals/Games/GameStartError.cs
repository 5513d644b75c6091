/*
 * Result codes for starting a game; Ok is 0, failures are 1 to 4.
 */
namespace Assets.Scripts.Logicals.Games
{
	public enum GameStartError
	{
		Ok = 0,
		Unregistered = 1,
		CustomizedConditionFail = 2,
		AnotherGameRunning = 3,
		StartupParamError = 4
	}
}
