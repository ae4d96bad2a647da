using UnityEngine;

/// <summary>
/// The patrol map's camera ("MapCamera").
/// </summary>
public class PatrolCameraMove : MonoBehaviour
{
	private static PatrolCameraMove instance;
	public static PatrolCameraMove Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("MapCamera");
				if(obj)
					instance = obj.GetComponent<PatrolCameraMove>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// Puts the view over the sub's icon, kept inside the map (GUIPatrol.PositionMapCamera).
	/// </summary>
	public void CenterOnSub()
	{
		GUIPatrol.Instance.PositionMapCamera();
	}
}
