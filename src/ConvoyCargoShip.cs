/*
 * Moves a convoy cargo ship each frame. It turns the ship toward the shared Convoy.Instance
 * heading at one degree per second, eases its speed toward the lower of its own max speed and the
 * convoy speed, then moves it forward and reports that speed to an optional Pathing component.
 */
using UnityEngine;

public class ConvoyCargoShip : MonoBehaviour 
{
	public ShipInfo shipInfo;
	public float m_maxAcceleration;
	private float m_currentSpeed;
	
	private Pathing m_pathingScript;
	
	void Start()
	{
		shipInfo = GetComponent<ShipInfo>();
		if(shipInfo.m_convoy)
		{
			m_currentSpeed = shipInfo.m_convoy.m_speed;
		}
		else
		{
			m_currentSpeed = shipInfo.Speed;
		}
		m_pathingScript = GetComponent<Pathing>();
	}
	
	void Update()
    {
		if(Mathf.Abs(transform.rotation.eulerAngles.y - Convoy.Instance.m_heading) > 0.01)
		{
			float angle = SubMovement.ComputeNewBearing(Convoy.Instance.m_heading, transform);
			
			float turnAmount = 1f * Time.deltaTime;
			if(angle < 0)
			{
				turnAmount *= -1f;
			}
			
			transform.Rotate(0f, turnAmount, 0f);

		}
		
		// accelerate
		float desiredSpeed = shipInfo.maxSpeed;
		if(shipInfo.m_convoy && shipInfo.m_convoy.m_speed < desiredSpeed)
		{
			desiredSpeed = shipInfo.m_convoy.m_speed;
		}
		float changeInSpeed = desiredSpeed - m_currentSpeed;
		// Caps the speed change per frame: with acceleration 2 and a 0.5 s frame, a ship at 18
		// heading for 20 reaches 19.
		float maxChange = m_maxAcceleration * Time.deltaTime;
		if(Mathf.Abs(changeInSpeed) > maxChange)
		{		
			if(changeInSpeed > 0.0f)
			{
				m_currentSpeed +=maxChange;
			}
			else
			{
				m_currentSpeed -= maxChange;
			}
		}
		else
		{
			m_currentSpeed = desiredSpeed; // same
		}
		shipInfo.SetSpeed(m_currentSpeed);
		
		transform.position += transform.forward * m_currentSpeed * Time.deltaTime;
		
		// Clamps height so the ship never rises above sea level.
		if(transform.position.y > 0f)
		{
			transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		}
		
		// track movement
		if(m_pathingScript)
		{
			m_pathingScript.ReportSpeed(m_currentSpeed);
			m_pathingScript.ReportTurnRate(0f);
		}
	}

}
