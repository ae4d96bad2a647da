/*
 * Billboards the object before each render so it faces the same way as the current camera, using
 * the camera's up vector.
 */
using UnityEngine;

public class PosterToCamera : MonoBehaviour 
{
	private Camera	cam;
	
	private void OnRenderObject()
	{
		cam = CameraSelect.m_currentCamera.GetComponent<Camera>();
		if (cam)
		{
			transform.LookAt(transform.position + cam.transform.rotation * Vector3.back,cam.transform.rotation * Vector3.up);
		}
	}
}
