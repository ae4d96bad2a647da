/*
 * Shows a countdown as a disc arc that shrinks from full to empty over the duration given to
 * StartTimer.
 */
using UnityEngine;

public class RotaryTimer : MonoBehaviour
{
	public float	m_currentValue;
	public float	m_duration;
	private DiscGenerator	m_disc;
	
	// Use this for initialization
	void Start ()
	{
		m_disc = transform.FindChild("Disc").GetComponent<DiscGenerator>();
		
		// Starts with an empty arc; nothing animates until StartTimer is called, because 0 is not
		// below a duration of 0.
		Clear();
	}
	
	private void Update()
	{
		if (m_currentValue < m_duration)
		{
			m_currentValue += Time.deltaTime;
			
			// With a 4 s duration, the arc is at 0.75 after 1 s.
			SetState(1.0f - m_currentValue/m_duration);
		}
	}
	
	public void StartTimer(float duration)
	{
		m_duration = duration;
		m_currentValue = 0.0f;
	}
	
	public void SetState(float val)
	{
		m_disc.SetArcLength(val);
	}
	
	public void Clear()
	{
		SetState(0);
	}
}
