/*
 * Spawns an object from a named pool, preferring the prefab reference over prefabName, and stores
 * the result in instance. In World space, the position and rotation are passed to the pool's
 * Spawn. In Self space, the object is spawned under parent and then given local position and
 * rotation.
 */
using Cyvezo.Common.ObjectPool;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// 有parent时，生成的对象将会作为其孩子
	/// </summary>
	[ActionCategory("CyvezoObjectPool")]
	[Tooltip("从对象池生成一个对象,prefabName和prefab二选一，优先处理prefab。有parent参数时，会把生成的对象作为其孩子。position和rotation根据space对生成的对象进行放置")]
	public class ObjectPool_Spawn : FsmStateAction
	{
		[RequiredField]
		public FsmString poolName;
		public FsmString prefabName;
		public FsmGameObject prefab;
		public FsmGameObject parent;
		public FsmVector3 position;
		public FsmQuaternion rotation;
		public Space space;
		[ActionSection("Result")]
		[UIHint(UIHint.Variable)]
		public FsmGameObject instance;

		public override void Reset()
		{
			poolName = string.Empty;
			prefabName = string.Empty;
			prefab = null;
			position = Vector3.zero;
			rotation = Quaternion.identity;
			parent = null;
			space = Space.World;
		}

		public override void OnEnter()
		{
			spawn();
			Finish();
		}

		void spawn()
		{
			// Cleared first, so any early return leaves instance null rather than holding an
			// earlier spawn.
			instance.Value = null;
			string ppn = string.Empty;
			// The pool name is copied into ppn inside the condition, and only when poolName is not
			// None, so later lookups and messages use that copy.
			if(poolName.IsNone || string.IsNullOrEmpty(ppn = poolName.Value))
			{
				LogError("poolName不能为空");
				return;
			}

			SpawnPool pool = null;
			if(false == PoolManager.Pools.TryGetValue(ppn, out pool))
			{
				LogWarning(string.Format("名为 {0} 的对象池未找到", ppn));
				//不应该抛异常
				return;
			}

			Transform t = null;
			Transform parentTransform = (parent.Value != null) ? parent.Value.transform : null;
			// A non-null prefab wins; prefabName is used only when prefab is empty.
			if(prefab.Value != null)
			{
				if(space == Space.World)
				{
					t = pool.Spawn(prefab.Value.transform, position.Value, rotation.Value, parentTransform);
				}
				else
				{
					t = pool.Spawn(prefab.Value.transform, parentTransform);
					// Local values are relative to parent, or to world space when no parent is
					// given.
					t.localPosition = position.Value;
					t.localRotation = rotation.Value;
				}
			}
			else
			{
				if(space == Space.World)
				{
					t = pool.Spawn(prefabName.Value, position.Value, rotation.Value, parentTransform);
				}
				else
				{
					t = pool.Spawn(prefabName.Value, parentTransform);
					if(t != null)
					{
						t.localPosition = position.Value;
						t.localRotation = rotation.Value;
					}
				}
			}
			if(t != null)
			{
				instance.Value = t.gameObject;
			}
		}
	}
}
