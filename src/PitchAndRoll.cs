/*
 * Rocks an object with three independent sine oscillations (pitch, yaw and roll), each with its
 * own speed and amplitude, and can bob a bone up and down with the water surface. Each frame the
 * previous oscillation is undone before the new one is applied, so any rotation set elsewhere is
 * kept.
 */
using UnityEngine;

public class PitchAndRoll : MonoBehaviour
{
	/// <summary>
	/// Phases wrap at one full turn, so they stay small over long sessions.
	/// </summary>
	private const float	Pi2 = 2f * Mathf.PI;

	public 					Transform 	m_rollBone;

	public float			m_pitchSpeed;
	public float			m_pitchAmount;
	
	public float			m_rollSpeed;
	public float			m_rollAmount;

	public float			m_yawSpeed;
	public float			m_yawAmount;
	
	public float			m_translateWithWaterMesh;
	public float			m_speedMultiplier = 1.0f;
	

	/// <summary>
	/// Phase in radians per axis: x is pitch, y is yaw, z is roll.
	/// </summary>
	private Vector3 		m_rotCycle;
	/// <summary>
	/// The offset applied last frame, kept so it can be removed exactly.
	/// </summary>
	private Vector3			m_prevRotAngle;
	private Vector3			m_startPos;
	
	private WaterMesh		m_waterMesh;

	
	private void Awake()
	{
		if (!m_rollBone)
		{
			m_rollBone = transform;
		}
	}
	
	private void Start ()
	{
		GameObject waterObj = GameObject.Find("Water_Low");
		if (waterObj)
		{
			m_waterMesh = waterObj.GetComponent<WaterMesh>();
		}
		
	    if (!m_rollBone)
	    {
	        m_rollBone = transform;
		}
	        
    	// Water bobbing is applied relative to this start position.
    	m_startPos = m_rollBone.localPosition;
	}
	
	
	private void Update ()
	{
		if (!m_rollBone)
		{
		    return;
		}
		
	    m_rotCycle.x += m_pitchSpeed * Time.deltaTime * m_speedMultiplier;
	    if (m_rotCycle.x >= Pi2)
	    {
	    	m_rotCycle.x -= Pi2;
		}

	    m_rotCycle.y += m_yawSpeed * Time.deltaTime * m_speedMultiplier;
	    if (m_rotCycle.y >= Pi2)
	    {
	    	m_rotCycle.y -= Pi2;
		}

	    m_rotCycle.z += m_rollSpeed * Time.deltaTime * m_speedMultiplier;
	    if (m_rotCycle.z >= Pi2)
	    {
	    	m_rotCycle.z -= Pi2;
		}

	    Vector3 newRotAngle = new Vector3(m_pitchAmount * Mathf.Sin(m_rotCycle.x)
					                    , m_yawAmount * Mathf.Sin(m_rotCycle.y)
	    			                    , m_rollAmount * Mathf.Sin(m_rotCycle.z));
		
	    // Removing last frame's offset first stops the offsets from adding up; for example,
	    // amplitude 5 at phase π/2 gives a 5 degree tilt, not 5 plus the previous frame's tilt.
	    transform.rotation *= Quaternion.Inverse(Quaternion.Euler(m_prevRotAngle));
	    transform.Rotate(newRotAngle);
	    m_prevRotAngle = newRotAngle;
	    
	    // Offset Pos by water mesh height (sharks/commandos)
	    if (m_waterMesh && m_translateWithWaterMesh > 0)
	    {
	    	Vector3 newPos = m_startPos;
	    	// Height is sampled at the start position and then scaled, so a factor of 0.5 moves
	    	// the bone half as far as the water.
	    	newPos.y = m_waterMesh.GetHeightAtPoint(newPos) * m_translateWithWaterMesh;
	    	
	    	m_rollBone.localPosition = newPos;
		}
	}
}
