/*
 * Points a first-person camera around the vertical axis from a single pan angle in degrees. Each
 * frame in first-person view, the shared static pan state turns the angle at a fixed rate. A
 * one-finger touch or a held left mouse button also swipes it, relative to where the swipe began.
 * UpdatePanAngle turns the angle into a level look direction, and SetPanAngle lets other code set
 * the heading directly.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour {
	public static CameraPan.e_Panning PanState { get ; set;}

	public enum e_Panning
	{
		None,
		Right,
		Left,
	}
	
	private bool m_swiping;
	private Vector3 m_swipeStart;
	public float m_swipeRate = 100f;
	
	private Vector3 m_touchPos;
	
	private float m_panAngle;
	private float m_startPanAngle;
	
	// Use this for initialization
	private void Start () {
		m_swiping = false;
		m_panState = e_Panning.None;
	}

	/// <summary>
	/// Degrees per second while key panning, so a full turn takes 12 seconds.
	/// </summary>
	private int m_keyPanSpeed = 30;
	public e_Panning m_panState;

	void Update () {
		if(!CameraSelect.IsFirstPersonCamera())
		{
			return;
		}

		// Copies the shared static state each frame, so setting PanState steers every active
		// instance at once.
		m_panState = CameraPan.PanState;
		ContinuousPan();

		// While time is stopped, any swipe ends, so after resuming a new swipe starts from the
		// current angle.
		if(Time.timeScale < float.Epsilon)
		{
			m_swiping = false;
			return;
		}
		
		Vector3 touchPos = Vector3.zero;
		
		// touch platforms
		if(Application.platform == RuntimePlatform.Android
		|| Application.platform == RuntimePlatform.IPhonePlayer
		|| Application.platform == RuntimePlatform.WP8Player
		|| Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			if(Input.touchCount != 1)
			{
				m_swiping = false;
				UpdatePanAngle();
				return;
			}
			
			touchPos = Input.mousePosition;
		}
		else
		{
			if(Input.touchCount != 1 && !Input.GetMouseButton(0))
			{
				m_swiping = false;
				UpdatePanAngle();
				return;
			}
			
			if(Input.GetMouseButton(0))
			{
				touchPos = Input.mousePosition;
			}
			else
			{
				m_swiping = false;
				UpdatePanAngle();
				return;
			}
		}
		
		m_touchPos = touchPos;
		
		// start of a swipe
		if(m_swiping == false)
		{
			// dont start swiping if GUI is touched
			if(GUI2D.Instance.TouchedGUI())
			{
				UpdatePanAngle();
				return;
			}
			
			m_swiping = true;
			m_swipeStart = m_touchPos;
			m_startPanAngle = m_panAngle;
		}
		// already swiping
		else
		{
			Vector3 travel = m_touchPos - m_swipeStart;
			// Travel is a fraction of screen width, so the turn does not depend on resolution:
			// half the width at rate 100 gives 50 degrees, and from 340 that is 390, wrapped to
			// 30.
			float travelRatio = travel.x / Screen.width;
			
			float delta = travelRatio * m_swipeRate;
			
			if(GameSettings.Instance.m_invertPan)
			{
				m_panAngle = m_startPanAngle - delta;
			}
			else
			{
				m_panAngle = m_startPanAngle + delta;
			}
			
			// constrain
			if(m_panAngle < 0f) {
				m_panAngle = 360.0f + m_panAngle;
			}
			else if(m_panAngle >= 360.0f) {
				m_panAngle = m_panAngle - 360.0f;
			}
			
			// A single wrap cannot fix a delta larger than a full turn, so anything still out of
			// range becomes 0.
			if(m_panAngle < 0f || m_panAngle >= 360.0f) {
				m_panAngle = 0f;
			}

			UpdatePanAngle();
		}
	}

	void ContinuousPan ()
	{
		if(m_panState == e_Panning.None)
		{
			return;
		}

		float panAmount = m_keyPanSpeed * Time.deltaTime;
		if(m_panState == e_Panning.Left)
		{
			panAmount *= -1f;
		}
		// Wrapped here so the angle stays in 0..360 for a swipe's single wrap; the swipe's start
		// angle moves too, so key panning goes on during a swipe.
		m_panAngle = Mathf.Repeat(m_panAngle + panAmount, 360f);
		m_startPanAngle = Mathf.Repeat(m_startPanAngle + panAmount, 360f);
	}
	
	public void UpdatePanAngle ()
	{
		Vector3 lookDir = Vector3.zero;
		// Angle 0 looks along +z and 90 along +x; the target stays one unit away at camera height,
		// so the view never tilts.
		lookDir.x = Mathf.Sin(m_panAngle * Mathf.Deg2Rad);
		lookDir.z = Mathf.Cos(m_panAngle * Mathf.Deg2Rad);
		lookDir.y = 0f;
		
		lookDir = lookDir + transform.position;
		
		transform.LookAt(lookDir);
	}
	
	public void SetPanAngle(float panAngle)
	{
		m_panAngle = panAngle;
		
		UpdatePanAngle();
	}
	
	public float GetPanAngle()
	{
		return m_panAngle;
	}
}
