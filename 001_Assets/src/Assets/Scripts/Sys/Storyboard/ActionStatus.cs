/*
 * Storyboard action stages, numbered in order from ready through begin, running, end.
 */
namespace Assets.Scripts.Sys.Storyboard
{
	public enum ActionStatus
	{
		AS_READY = 0,	// initial status
		AS_BEGIN = 1,
		AS_RUNNING = 2,
		AS_END = 3
	}
}
