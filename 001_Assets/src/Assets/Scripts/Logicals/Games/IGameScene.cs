/*
 * Lets game code report load progress by increment or absolute value, signal that loading has
 * finished, and run coroutines on the scene.
 */
using System.Collections;

namespace Assets.Scripts.Logicals.Games
{
	public interface IGameScene
	{
		void NotifyLoadFinish();
		float AddLoadProgress(float delta);
		float SetLoadProgress(float newProgress);
		UnityEngine.Coroutine StartCoroutine(IEnumerator routine);
		void StopCoroutine(UnityEngine.Coroutine routine);
		void StopAllCoroutines();
	}
}
