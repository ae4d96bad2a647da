using UnityEngine;

/// <summary>
/// Keeps the speed and turn rate its ship reports each frame and projects the ship's track from
/// them; torpedoes lead their target by it.
/// </summary>
public class Pathing : MonoBehaviour
{
	private float m_speed;		// units per second
	private float m_turnRate;	// degrees per second, positive to starboard

	public void ReportSpeed(float speed)
	{
		m_speed = speed;
	}

	public void ReportTurnRate(float turnRate)
	{
		m_turnRate = turnRate;
	}

	/// <summary>
	/// Where the ship will be after that many seconds, holding speed and turn: a straight line, or
	/// an arc of radius speed / turn rate.
	/// </summary>
	public Vector3 GetProjectedPosition(float seconds)
	{
		float heading = transform.eulerAngles.y * Mathf.Deg2Rad;
		float turn = m_turnRate * Mathf.Deg2Rad;
		Vector3 pos = transform.position;
		if(Mathf.Abs(turn) < 0.0001f)
		{
			return pos + transform.forward * m_speed * seconds;
		}
		float endHeading = heading + turn * seconds;
		float radius = m_speed / turn;
		pos.x += radius * (Mathf.Cos(heading) - Mathf.Cos(endHeading));
		pos.z += radius * (Mathf.Sin(endHeading) - Mathf.Sin(heading));
		return pos;
	}
}
