using UnityEngine;
using System;

/// <summary>
/// Marks an object as seen only from the listed cameras; it is shown or hidden (renderers and
/// colliders) whenever the camera changes, and when it starts.
/// </summary>
public class PerCameraVisibility : MonoBehaviour
{
	public CameraSelect.CameraType[] m_visibleTo;

	void Start()
	{
		Apply();
	}

	void Apply()
	{
		Rendering.SetRendererState(gameObject, Array.IndexOf(m_visibleTo, CameraSelect.m_currentCameraType) >= 0);
	}

	public static void SetPerCameraVisibility()
	{
		PerCameraVisibility[] objs = FindObjectsOfType(typeof(PerCameraVisibility)) as PerCameraVisibility[];
		foreach(PerCameraVisibility obj in objs)
			obj.Apply();
	}
}
