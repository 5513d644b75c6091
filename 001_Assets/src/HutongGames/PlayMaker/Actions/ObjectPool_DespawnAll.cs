/*
 * Despawns every object in the named pool on state entry. An empty name logs an error, and an
 * unknown pool logs a warning without throwing.
 */
using Cyvezo.Common.ObjectPool;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CyvezoObjectPool")]
	[Tooltip("删除某对象池中所有对象")]
	public class ObjectPool_DespawnAll : FsmStateAction
	{
		[RequiredField]
		public FsmString poolName;

		public override void Reset()
		{
			poolName = string.Empty;
		}

		public override void OnEnter()
		{
			despawnAll();

			Finish();
		}

		void despawnAll()
		{
			SpawnPool pool = null;
			if(string.IsNullOrEmpty(poolName.Value))
			{
				LogError("poolName不能为空");
				return;
			}
			if(false == PoolManager.Pools.TryGetValue(poolName.Value, out pool))
			{
				LogWarning(string.Format("名为 {0} 的对象池未找到", poolName.Value));
				//不应该抛异常
				return;
			}

			pool.DespawnAll();
		}
	}
}
