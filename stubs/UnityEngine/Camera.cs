// Stand-in for the engine's Camera: view settings and plain perspective/orthographic projection over the whole screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		/// <summary>Half the view's height in world units when orthographic.</summary>
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in allCameras)
					if (cam.tag == "MainCamera")
						return cam;
				return null;
			}
		}

		/// <summary>The enabled cameras in the level.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cams = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled)
						cams.Add((Camera)o);
				return cams.ToArray();
			}
		}

		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's width and height at one unit ahead (perspective) or in world units (orthographic).
		Vector2 HalfExtents()
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		/// <summary>Screen pixels (origin bottom left); z is the distance ahead of the camera in world units.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents();
			float scale = orthographic ? 1f : local.z;
			float vx = local.x / (half.x * scale);
			float vy = local.y / (half.y * scale);
			return new Vector3((vx + 1f) * 0.5f * pixelWidth, (vy + 1f) * 0.5f * pixelHeight, local.z);
		}

		/// <summary>The world point at screen pixel (x, y) and z world units ahead of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents();
			float scale = orthographic ? 1f : position.z;
			float vx = position.x / pixelWidth * 2f - 1f;
			float vy = position.y / pixelHeight * 2f - 1f;
			Vector3 local = new Vector3(vx * half.x * scale, vy * half.y * scale, position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
