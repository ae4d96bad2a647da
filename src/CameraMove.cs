using UnityEngine;

/// <summary>
/// The chart camera ("Main Camera", orthographic, looking down): it follows the sub with a pan
/// offset, and zooms by its orthographic size.
/// </summary>
public class CameraMove : MonoBehaviour
{
	public float m_scrollWheelZoomRate = 4000f;
	public float m_minZoom = 150f;
	public float m_maxZoom = 3000f;
	/// <summary>
	/// Pan speed in view heights (orthographic sizes) per real second.
	/// </summary>
	public float m_panRate = 1f;

	Vector3 m_offset = Vector3.zero;
	float m_lastRealTime;
	float m_realDeltaTime;

	private static CameraMove instance;
	public static CameraMove Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("Main Camera");
				if(obj)
					instance = obj.GetComponent<CameraMove>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// A positive amount zooms in.
	/// </summary>
	public void ZoomY(float amount)
	{
		Camera cam = GetComponent<Camera>();
		cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - amount, m_minZoom, m_maxZoom);
	}

	/// <summary>
	/// Pans east (1) or west (-1) for this frame; called each frame the key is held.
	/// </summary>
	public static void OffsetX(int direction)
	{
		Instance.m_offset.x += direction * Instance.PanStep();
	}

	/// <summary>
	/// Pans north (1) or south (-1) for this frame.
	/// </summary>
	public static void OffsetZ(int direction)
	{
		Instance.m_offset.z += direction * Instance.PanStep();
	}

	public void CenterView()
	{
		m_offset = Vector3.zero;
	}

	// Real time, so panning keeps its speed under time compression and while paused.
	float PanStep()
	{
		return m_panRate * GetComponent<Camera>().orthographicSize * m_realDeltaTime;
	}

	void Start()
	{
		m_lastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		m_realDeltaTime = Time.realtimeSinceStartup - m_lastRealTime;
		m_lastRealTime = Time.realtimeSinceStartup;
	}

	void LateUpdate()
	{
		Vector3 pos = SubMovement.Position + m_offset;
		pos.y = transform.position.y;
		transform.position = pos;
	}
}
