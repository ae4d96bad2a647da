/*
 * Shakes a camera for a short time. ShakeCamera adds a new instance of this component, whose
 * Update adds a sine and cosine offset to the local Euler angles each unpaused frame. Intensity
 * falls by one per second of game time, so intensity 2 lasts two seconds, and the component
 * removes itself at zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
	public float m_intensity = 0;

	public bool m_returnToFixedRotation = false;
	public Vector3 m_fixedRotation;

	private float m_timer;
	private float m_amplitudeX = 2f;
	private float m_amplitudeY = 0.5f;
	private float m_freqX = 80f;
	private float m_freqY = 40f;
	
	private Vector3 m_offset;
	private Vector3 m_newRot;
	
	// Use this for initialization
	void Start () {
		m_timer = 0;
	}
	
	public void Update () {
		if(GameSettings.Instance.m_paused) return;

		m_timer += Time.deltaTime;
		
		m_intensity -=Time.deltaTime;
		// Clamping to exactly 0 is what lets the equality check below end the shake.
		if(m_intensity < 0f) m_intensity = 0;
		
		float xRot = m_amplitudeX * Mathf.Cos(m_timer * m_freqX);
		float yRot = m_amplitudeY * Mathf.Sin(m_timer * m_freqY);
		
		m_offset = m_intensity * new Vector3(xRot, yRot, yRot);
		if(m_returnToFixedRotation) {
			m_newRot = m_fixedRotation + m_offset;
		} else {
			// Without a fixed rotation, the offset adds onto whatever angles the previous frame
			// left.
			m_newRot = transform.localEulerAngles + m_offset;
		}
		
		transform.localEulerAngles = m_newRot;

		if(m_intensity == 0f)
		{
			Destroy(this);
		}
	}

	public static void ShakeCamera(GameObject camera, float intensity)
	{
		if(GameSettings.Instance.m_godMode) return;
		
		CameraShake shake = camera.AddComponent<CameraShake>();
		shake.m_intensity = intensity;
		
		GameObject chartCamera = CameraSelect.m_cameras[(int)CameraSelect.CameraType.Chart];
		// The chart camera shakes around a fixed straight-down rotation of (90,0,0) so its view
		// returns to that angle.
		if(camera.name == chartCamera.name) {
			shake.m_fixedRotation = new Vector3(90,0,0);
			shake.m_returnToFixedRotation = true;
		}
	}
	public static void ShakeCamera(float intensity)
	{
		ShakeCamera(CameraSelect.m_currentCamera, intensity);
	}
	public static void ShakeCamera()
	{
		ShakeCamera(CameraSelect.m_currentCamera, 2f);
	}
}
