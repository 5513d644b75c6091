/*
 * Returns a pooled object to the named SpawnPool, immediately or after a delay, optionally moving
 * it under a new parent, then finishes.
 */
using Cyvezo.Common.ObjectPool;
using UnityEngine;



namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CyvezoObjectPool")]
	[Tooltip("把一个由对象池生成的对象进行Despawn")]
	public class ObjectPool_Despawn : FsmStateAction
	{
	    [UIHint(UIHint.Variable), RequiredField]
	    public FsmOwnerDefault target;
		[RequiredField]
		public FsmString poolName;
		public FsmFloat delay;
		public FsmGameObject newParent;
		public FsmBool emptyTarget;

		public override void Reset()
		{
			target = null;
			poolName = string.Empty;
			delay = 0.0f;
			newParent = null;
			emptyTarget = true;
		}

		public override void OnEnter()
		{
			despawn();
			Finish();
		}
		
		void despawn()
		{
			SpawnPool pool = null;
			if(string.IsNullOrEmpty(poolName.Value))
			{
				LogError("poolName不能为空");
				return;
			}
			// An unknown pool name logs a warning and returns without throwing.
			if(false == PoolManager.Pools.TryGetValue(poolName.Value, out pool))
			{
				LogWarning(string.Format("名为 {0} 的对象池未找到", poolName.Value));
				//不应该抛异常
				return;
			}

			var go = Fsm.GetOwnerDefaultTarget(target);
			if(go == null)
			{
				LogWarning(string.Format("despawn target = null，无法despawn对象池{0}", poolName.Value));
				return;
			}
			Transform t = go.transform;

			Transform nTrans = (newParent.Value != null) ? newParent.Value.transform : null;
			// Delays below 0.01 seconds count as immediate; for example, 0.005 takes the undelayed
			// overload.
			if(delay.Value < 0.01f)
			{
				if (nTrans != null)
				{
					pool.Despawn(t, nTrans);
				}
				else
				{
					pool.Despawn(t);
				}
			}
			else
			{
				if (nTrans != null)
				{
					pool.Despawn(t, delay.Value, nTrans);
				}
				else
				{
					pool.Despawn(t, delay.Value);
				}
			}

			// Clears the target's GameObject value only when it names a specific GameObject rather
			// than the owner.
			if(emptyTarget.Value)
			{
				if(target.OwnerOption != OwnerDefaultOption.UseOwner)
				{
					target.GameObject.Value = null;
				}
			}
		}
	}
}
