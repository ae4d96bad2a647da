/*
 * Gives global access to a single SpawnPool, finding the object named PoolMgr or creating one on
 * first use.
 */
using UnityEngine;
using PathologicalGames;

public class PoolMgr : MonoBehaviour 
{
	private static PoolMgr			s_poolMgr;
	private PathologicalGames.SpawnPool 	m_pool;
	
	public static SpawnPool	Pool
	{
		get
		{
			if (s_poolMgr == null)
			{
				GameObject obj = GameObject.Find("PoolMgr");
				if (obj)
				{
					s_poolMgr = obj.GetComponent<PoolMgr>();
				}
				
				if (s_poolMgr == null)
				{
					s_poolMgr = new GameObject("PoolMgr").AddComponent<PoolMgr>();
				}
			}
			
			if (s_poolMgr == null)
			{
				return null;
			}
			
			return s_poolMgr.GetPool();
		}
	}
	
	/// <summary>
	/// Returns null until Start has created the pool, including during the frame in which the
	/// manager is first created.
	/// </summary>
	private SpawnPool GetPool()
	{
		return m_pool;
	}

	private void Start()
	{
		m_pool = PoolManager.Pools.Create("TheOnePool");	
	}
	
	public void OnApplicationQuit()
	{
		// Clearing the static makes the next access search again instead of using a destroyed
		// component.
		s_poolMgr = null;
	}
}
