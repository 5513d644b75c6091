/*
 * Pairs an integer id with a GameObject; both are set once in the constructor.
 */
namespace SolroRel.Core
{
	using UnityEngine;

	/// <summary>
	/// 不管是外来的物体还是内部使用的游戏物体，都会被包装在entity内
	/// </summary>
	public class Entity
	{
		public Entity (int id, GameObject go)
		{
			this.Id = id;
			this.Go = go;
		}

		public int Id { get; private set; }

		public GameObject Go { get; private set; }
	}
}
