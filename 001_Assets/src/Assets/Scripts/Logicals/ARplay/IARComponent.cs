/*
 * Exposes the current tracking handler, a camera direction toggle, SeperateMode controls, and
 * screen and resource lookups by trackable name.
 */
using Cyvezo.ARFramework;

namespace Assets.Scripts.Logicals.ARplay
{
	public interface IARComponent
	{
		TrackableEventHandlerAbstract Current { get; }
		bool SeperateMode { get; }

		bool ToggleCameraDirection();
		void PauseSeperationControl(bool paused);
		void ResetSeperationMode();
		string GetScreenName(string trackableName);
		string GetResPath(string trackableName);
	}
}
