/*
 * Gives each MonoBehaviour subclass T one shared instance. Instance first searches the scene for a
 * T, and if none exists it creates a host GameObject for one. Awake claims the slot for the first
 * live component, and quitting the application clears it.
 */
namespace SolroRel.Core
{
	using UnityEngine;

	/// <summary>
	/// 基于mono的单例
	/// </summary>
	public abstract class BTMonoSingleton<T>: MonoBehaviour where T : BTMonoSingleton<T>
	{
		private static T _instance;

		protected BTMonoSingleton ()
		{
		}

		static BTMonoSingleton ()
		{
		}

		public static T Instance {
			get {
				if (BTMonoSingleton<T>._instance == null) {
					BTMonoSingleton<T>._instance = FindObjectOfType (typeof(T)) as T;
					if (BTMonoSingleton<T>._instance == null) {
						// OnInit runs only when the instance is created here, not when it is found
						// in the scene or set by Awake.
						BTMonoSingleton<T>._instance = new GameObject ("Singleton of " + typeof(T).ToString (), typeof(T)).GetComponent<T> ();
						BTMonoSingleton<T>._instance.OnInit ();
					}
				}

				return BTMonoSingleton<T>._instance;
			}
		}

		private void Awake ()
		{
			if (BTMonoSingleton<T>._instance == null)
				BTMonoSingleton<T>._instance = this as T;
		}

		/// <summary>
		/// 当实例被调用获取时
		/// </summary>
		protected virtual void OnInit ()
		{

		}

		private void OnApplicationQuit ()
		{
			BTMonoSingleton<T>._instance = null;
		}
	}
}
