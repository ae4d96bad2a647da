using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// Spawns pooled effects from PoolMgr's pool and puts them back ("FXManager" object, made when
/// missing; a made one has no effect prefabs, so it spawns nothing).
/// </summary>
public class FXManager : MonoBehaviour
{
	public Transform m_pingRing;			// PingRing, at a pinging escort
	public Transform m_pingRingReply;		// PingRingReply, at a pinged sub
	public Transform m_lastKnownPosition;	// LastKnownPosition, where a ship went out of sight

	private static FXManager instance;
	public static FXManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("FXManager");
				if(obj)
				{
					instance = obj.GetComponent<FXManager>();
				}
				if(instance == null)
				{
					instance = new GameObject("FXManager").AddComponent<FXManager>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// A copy of the prefab from the pool at the position; null without the prefab or before the
	/// pool has started.
	/// </summary>
	public Transform SpawnFX(Transform prefab, Vector3 position)
	{
		if(!prefab || PoolMgr.Pool == null)
		{
			return null;
		}
		return PoolMgr.Pool.Spawn(prefab, position, Quaternion.identity);
	}

	/// <summary>
	/// Back to the pool if it came from there, else destroyed.
	/// </summary>
	public void RemoveFX(Transform fx)
	{
		SpawnPool pool = PoolMgr.Pool;
		if(pool != null && pool.IsSpawned(fx))
		{
			pool.Despawn(fx);
		}
		else
		{
			Destroy(fx.gameObject);
		}
	}

	/// <summary>
	/// Destroys the object after taking the pooled effects it carries back to the pool.
	/// </summary>
	public void SafeDestroy(Transform t)
	{
		SpawnPool pool = PoolMgr.Pool;
		if(pool != null)
		{
			List<Transform> pooled = new List<Transform>();
			FindPooled(t, pool, pooled);
			foreach(Transform fx in pooled)
			{
				fx.parent = pool.transform;
				pool.Despawn(fx);
			}
		}
		Destroy(t.gameObject);
	}

	void FindPooled(Transform t, SpawnPool pool, List<Transform> pooled)
	{
		for(int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if(pool.IsSpawned(child))
			{
				pooled.Add(child);
			}
			else
			{
				FindPooled(child, pool, pooled);
			}
		}
	}
}
