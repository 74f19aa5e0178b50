// Stand-in for PathologicalGames' PrefabPool: the spawned and the despawned (inactive, kept for reuse) clones of one prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class PrefabPool
	{
		public Transform prefab;
		internal List<Transform> spawned = new List<Transform>();
		internal List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal Transform SpawnInstance(Vector3 pos, Quaternion rot)
		{
			// Clones destroyed from outside the pool are dropped.
			despawned.RemoveAll(delegate(Transform t) { return t == null; });
			Transform inst;
			if (despawned.Count > 0)
			{
				inst = despawned[0];
				despawned.RemoveAt(0);
				inst.position = pos;
				inst.rotation = rot;
			}
			else
			{
				inst = (Transform)Object.Instantiate(prefab, pos, rot);
				inst.name += (spawned.Count + despawned.Count + 1).ToString("#000");
			}
			spawned.Add(inst);
			inst.gameObject.SetActive(true);
			return inst;
		}

		internal void DespawnInstance(Transform inst)
		{
			spawned.Remove(inst);
			despawned.Add(inst);
			inst.gameObject.SetActive(false);
		}
	}
}
