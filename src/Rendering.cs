/*
 * Helpers for toggling an object's visibility and estimating its size on screen.
 */
using UnityEngine;

public static class Rendering
{
	/// <summary>
	/// Sets every Renderer under obj, including obj itself, and optionally its box, capsule and
	/// mesh colliders; other collider types are left as they are.
	/// </summary>
	public static void SetRendererState(GameObject obj, bool state, bool includeColliders)
	{
		if(!obj)
		{
			return;
		}
		
		Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
		foreach(var rend in rends)
		{
			rend.enabled = state;
		}
		
		if(includeColliders)
		{
			BoxCollider[] boxcolliders = obj.GetComponentsInChildren<BoxCollider>();
			foreach(var boxcollider in boxcolliders)
			{
				boxcollider.enabled = state;
			}
			
			CapsuleCollider[] capcolliders = obj.GetComponentsInChildren<CapsuleCollider>();
			foreach(var capcollider in capcolliders)
			{
				capcollider.enabled = state;
			}

			MeshCollider[] meshcolliders = obj.GetComponentsInChildren<MeshCollider>();
			foreach(var meshcollider in meshcolliders)
			{
				meshcollider.enabled = state;
			}
		}
	}
	
	public static void SetRendererState(GameObject obj, bool state)
	{
		// The two-argument form also toggles colliders.
		SetRendererState(obj, state, true);
	}
	
	/// <summary>
	/// Approximates the target's height in pixels on the current camera.
	/// </summary>
	public static float GetScreenSize(Transform target)
	{
		Camera cam = CameraSelect.m_currentCamera.GetComponent<Camera>();
		// Needs a Collider on the target, whose bounds give the size.
		float maxBounds = target.GetComponent<Collider>().bounds.extents.magnitude;
		
		float distFromCamera = Vector3.Distance(target.position, cam.transform.position);
		
		// Small-angle estimate: extents of 10 at distance 100 give 0.1 rad, about 5.7 degrees;
		// with a 60 degree field of view and a 1080-pixel screen that is about 103 pixels.
		float angle = (maxBounds/distFromCamera) * Mathf.Rad2Deg;
		float objSize = (angle * Screen.height) / cam.fieldOfView;
		
		return objSize;
	}
}
