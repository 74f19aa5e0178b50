// Stand-in for PathologicalGames' SpawnPool: spawns prefab clones under its own object, reusing despawned ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		List<PrefabPool> prefabPools = new List<PrefabPool>();

		void Awake()
		{
			if (poolName == "")
				poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool prefabPool = GetPrefabPool(prefab);
			if (prefabPool == null)
			{
				prefabPool = new PrefabPool(prefab);
				CreatePrefabPool(prefabPool);
			}
			Transform inst = prefabPool.SpawnInstance(pos, rot);
			inst.parent = transform;
			sendOnSpawned(inst);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.spawned.Contains(instance))
				{
					// This stub sends no message when an instance is despawned, unlike
					// PoolManager, which broadcasts OnDespawned to it.
					prefabPool.DespawnInstance(instance);
					instance.parent = transform;
					return;
				}
			}
			Debug.LogError(string.Format("SpawnPool {0}: {1} wasn't spawned from this pool.", poolName, instance == null ? "null" : instance.name));
		}

		public void DespawnAll()
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				foreach (Transform instance in new List<Transform>(prefabPool.spawned))
				{
					if (instance == null)
						prefabPool.spawned.Remove(instance);
					else
						Despawn(instance);
				}
			}
		}

		public PrefabPool GetPrefabPool(Transform prefab)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.prefab == prefab)
					return prefabPool;
			}
			return null;
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (GetPrefabPool(prefabPool.prefab) != null)
			{
				Debug.LogError(string.Format("SpawnPool {0}: a prefab pool for {1} already exists.", poolName, prefabPool.prefab.name));
				return;
			}
			prefabPools.Add(prefabPool);
		}

		// Unity's BroadcastMessage("OnSpawned") to the instance's active components; an exception is logged, as Unity does.
		static void sendOnSpawned(Transform inst)
		{
			foreach (MonoBehaviour behaviour in inst.GetComponentsInChildren<MonoBehaviour>())
			{
				for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					MethodInfo method = type.GetMethod("OnSpawned", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method == null)
						continue;
					try
					{
						method.Invoke(behaviour, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogError(e.InnerException.ToString());
					}
					break;
				}
			}
		}
	}
}
