// Stand-in for the pool manager package's pool: Spawn reuses a despawned copy of the prefab (or makes
// one) and sends OnSpawned to its behaviours; Despawn deactivates a copy and keeps it for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName;
		readonly List<Transform> m_spawned = new List<Transform>();
		readonly List<Transform> m_despawned = new List<Transform>();
		readonly Dictionary<Transform, Transform> m_prefabOf = new Dictionary<Transform, Transform>();

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			// copies destroyed meanwhile (e.g. by a level load) are forgotten
			m_despawned.RemoveAll(t => t == null);
			Transform inst = m_despawned.Find(t => m_prefabOf[t] == prefab);
			if (inst != null)
			{
				m_despawned.Remove(inst);
				inst.position = pos;
				inst.rotation = rot;
				inst.gameObject.SetActive(true);
			}
			else
			{
				inst = ((GameObject)Instantiate(prefab.gameObject, pos, rot)).transform;
				inst.parent = transform;
				m_prefabOf[inst] = prefab;
			}
			m_spawned.Add(inst);
			// like SendMessage down the copy's hierarchy, but no receiver is needed
			foreach (MonoBehaviour b in inst.GetComponentsInChildren<MonoBehaviour>())
				Host.Send(b, "OnSpawned");
			return inst;
		}

		public void Despawn(Transform t)
		{
			if (!m_spawned.Remove(t))
			{
				Debug.LogError("SpawnPool " + poolName + ": " + t.name + " was not spawned by this pool");
				return;
			}
			m_despawned.Add(t);
			t.gameObject.SetActive(false);
		}

		public bool IsSpawned(Transform t)
		{
			return m_spawned.Contains(t);
		}
	}
}
