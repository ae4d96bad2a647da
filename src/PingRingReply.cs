/*
 * Shows an echo coming back from a detected object. After a delay, the whole object scales up at
 * half the ping speed toward half the detect range. It fades the same way PingRing does,
 * recolouring its three child meshes, and then removes itself through FXManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PingRingReply : MonoBehaviour 
{
	// Parameters
	private float		m_distance;
	public Vector3		m_sourcePosition;
	public float		m_detectRange;
	public float		m_delayTime;
	
	// Cached
	private List<GameObject> 	m_ringMeshes;
	
	// Timers
	private float		m_delayTimer;

	// Animation
	private Color		m_color = Color.red;
	

    private void Awake()
    {
    	m_ringMeshes = new List<GameObject>();
    	for(int i=1; i<=3; i++)
    	{
        	// Expects children Alignment/SinglePolyMesh1 through 3; a missing child throws here.
        	m_ringMeshes.Add(transform.FindChild("Alignment/SinglePolyMesh"+i).gameObject);
        }
    }

	private void OnSpawned()
	{
        transform.localScale = Vector3.zero;
		m_color.a = 1.0f;
	}	
	
	/// <summary>
	/// Must be called after spawning; until it sets m_distance above zero, Update does nothing once
	/// the delay has passed.
	/// </summary>
	public void ShowPingBounce(float delayTime, float detectRange, Vector3 sourcePosition)
	{
		transform.LookAt(sourcePosition, Vector3.up);
		Vector3 rot = transform.eulerAngles;
		// Zeroing pitch and roll leaves only the yaw toward the source, so the echo stays level.
		rot.x = 0.0f;
   		rot.z = 0.0f;
   		transform.eulerAngles = rot;
		
		// With a detect range of 400, the echo grows to 200 at 200 units per second, so it lasts 1
		// second after the delay.
		m_distance = detectRange/2;
		m_delayTimer = delayTime;
	}
	

	
	private void Update()
	{
		if(m_delayTimer > 0)
		{
			m_delayTimer -= Time.deltaTime;
		}
		else if(m_distance > 0)
		{
			float scale = transform.localScale.x + PingRing.m_pingSpeed/2.0f * Time.deltaTime;
			float percentScaled = scale/m_distance;
			
			float percentOpaque = 0.5f;
			if(percentScaled > .5f)
			{
				percentOpaque = 1.0f-percentScaled;
			}
		
			transform.localScale = new Vector3(scale,scale,scale);
			m_color.a = percentOpaque;
	
			foreach(GameObject t in m_ringMeshes)
			{		
				t.GetComponent<Renderer>().material.color = m_color;
			}
		
			if(percentScaled >= 1)
				FXManager.Instance.RemoveFX(transform);
		}
	}
}
