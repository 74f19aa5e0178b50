// Stand-in for PathologicalGames' PoolManager: the spawn pools of the scene by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				// A pool destroyed with its world (Engine.Reset) is gone too.
				if (!pools.TryGetValue(key, out pool) || pool == null)
					throw new KeyNotFoundException(string.Format("A SpawnPool with the name '{0}' not found.", key));
				return pool;
			}
		}

		// The pool's object is named "<poolName>Pool"; its Awake strips "Pool" back off and registers it.
		public SpawnPool Create(string poolName)
		{
			GameObject owner = new GameObject(poolName + "Pool");
			return owner.AddComponent<SpawnPool>();
		}

		public bool Destroy(string poolName)
		{
			SpawnPool pool;
			if (!pools.TryGetValue(poolName, out pool) || pool == null)
			{
				Debug.LogError(string.Format("PoolManager: Unable to destroy '{0}'. Not in PoolManager", poolName));
				return false;
			}
			// Unregistered now, so a pool of the same name can be made before the object goes at the end of the frame.
			pools.Remove(poolName);
			Object.Destroy(pool.gameObject);
			return true;
		}

		internal void Add(SpawnPool pool)
		{
			SpawnPool registered;
			if (pools.TryGetValue(pool.poolName, out registered) && registered != null)
			{
				Debug.LogError(string.Format("PoolManager: A pool with the name '{0}' already exists.", pool.poolName));
				return;
			}
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool registered;
			if (pools.TryGetValue(pool.poolName, out registered) && object.ReferenceEquals(registered, pool))
				pools.Remove(pool.poolName);
		}
	}
}
