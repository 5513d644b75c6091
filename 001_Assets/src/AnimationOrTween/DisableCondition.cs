/*
 * Chooses whether to disable after reverse (-1) or forward (1) playback, or never (0).
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
