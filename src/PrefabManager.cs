/*
 * Keeps an inspector list of prefabs that persists across scene loads and hands them out by enum
 * value.
 */
using UnityEngine;
using System;

public class PrefabManager : MonoBehaviour 
{
	/// <summary>
	/// The order must match e_Prefab, because GetPrefab uses the enum value as the array index.
	/// </summary>
	public Transform[]	m_prefabs;
	
	private static PrefabManager	instance;
	public static PrefabManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("PrefabManager");
				if (obj)
				{
					instance = obj.GetComponent<PrefabManager>();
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
	/// Adding a value here needs a matching m_prefabs entry at the same position.
	/// </summary>
	public enum e_Prefab 
	{
		MenuButton,
		MenuCamera,
		MenuSlider,
		GUIInfoBox,
		GUIProgressBar,
		GUITextInput,
		GUIYesNoBox,
		GameInfo
	};
	
	void Awake()
	{
		// A second instance found in a newly loaded scene destroys its own GameObject.
		PrefabManager[] objs = FindObjectsOfType(typeof(PrefabManager)) as PrefabManager[];
		if (objs.Length > 1)
       	{
           Destroy(gameObject);
       	}
       	DontDestroyOnLoad(transform.gameObject);
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	public static 
	GameObject GetPrefab(e_Prefab prefab)
	{
		int prefabIndex = (int)prefab;
		int prefabCount = Enum.GetValues(typeof(e_Prefab)).Length;
		
		// An out-of-range value only logs; it does not return before the array access.
		if (prefabIndex < 0 || prefabIndex >= prefabCount)
		{
			Debug.Log("PrefabManager: Error, tried to get invalid prefab index "+prefabIndex+".\n");
		}
		
		return Instance.m_prefabs[prefabIndex].gameObject;
	}

}
