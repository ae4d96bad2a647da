using UnityEngine;

/// <summary>
/// The ship prefabs ("ShipDatabase" object), by role and level: the arrays are indexed by level.
/// Their order also gives each ship type its index in GameStats' per-type counts: transports first,
/// then escorts.
/// </summary>
public class ShipDatabase : MonoBehaviour
{
	public static int m_maxLevel = 2;	// level 2 is the rare large transport

	public GameObject[] m_transports;	// levels 0..m_maxLevel
	public GameObject[] m_escorts;		// levels 0..m_maxLevel-1

	private static ShipDatabase instance;
	public static ShipDatabase Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("ShipDatabase");
				if(obj)
				{
					instance = obj.GetComponent<ShipDatabase>();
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
	/// The prefab for the role at that level; null when there is none.
	/// </summary>
	public GameObject Get(ShipInfo.RoleType role, int level)
	{
		GameObject[] prefabs = (role == ShipInfo.RoleType.Escort) ? m_escorts : m_transports;
		if(level < prefabs.Length)
		{
			return prefabs[level];
		}
		return null;
	}

	public static int ShipTypeCount
	{
		get { return Instance.m_transports.Length + Instance.m_escorts.Length; }
	}

	public static ShipInfo GetShipInfo(int index)
	{
		int transports = Instance.m_transports.Length;
		GameObject prefab = (index < transports) ? Instance.m_transports[index] : Instance.m_escorts[index - transports];
		return prefab.GetComponent<ShipInfo>();
	}

	/// <summary>
	/// Index of the ship type; -1 for a type the database does not hold.
	/// </summary>
	public static int GetIndexOfType(string type)
	{
		for(int i = 0; i < ShipTypeCount; i++)
		{
			if(GetShipInfo(i).Type == type)
			{
				return i;
			}
		}
		return -1;
	}
}
