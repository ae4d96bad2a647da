// Stand-in for the pool manager package: named pools of reusable copies of prefabs. Pools are
// forgotten on Host.Reset.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		static PoolManager() { Host.AddResetHook(Pools.Clear); }
	}

	public class SpawnPoolsDict : Dictionary<string, SpawnPool>
	{
		/// <summary>A new pool on a new level object named "&lt;name&gt;Pool"; its copies are parented under it.</summary>
		public SpawnPool Create(string poolName)
		{
			SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
			pool.poolName = poolName;
			this[poolName] = pool;
			return pool;
		}
	}
}
