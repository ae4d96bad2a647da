/*
 * Animates a sonar ping as a ring that grows at the shared m_pingSpeed until it reaches
 * m_maxRange, fades over the second half, and then hands itself back to FXManager.
 */
using UnityEngine;

public class PingRing : MonoBehaviour 
{
	public static float	m_pingSpeed = 400;
	public float		m_maxRange;
	
	private GameObject	m_ringMesh;
	private Color		m_color = Color.red;
	

    private void Awake()
    {
        m_ringMesh = transform.FindChild("PingRingMesh").gameObject;
    }

	
	private void OnSpawned()
	{
        // Scale and alpha are reset on every spawn, so a reused ring starts from nothing.
        m_ringMesh.transform.localScale = Vector3.zero;
		m_color.a = 1.0f;
	}
	
	private void Update()
	{
		float scale = m_ringMesh.transform.localScale.x + m_pingSpeed * Time.deltaTime;
		float percentScaled = scale/m_maxRange;
		
		// Alpha holds at 0.5 and then falls from 0.5 to 0, so there is no jump at the halfway
		// point; with a range of 800 the ring lasts 2 seconds.
		float percentOpaque = 0.5f;
		if(percentScaled > .5f)
		{
			percentOpaque = 1.0f-percentScaled;
		}
	
		m_ringMesh.transform.localScale = new Vector3(scale,scale,scale);
		m_color.a = percentOpaque;

		m_ringMesh.GetComponent<Renderer>().material.color = m_color;
	
		if(percentScaled >= 1)
			FXManager.Instance.RemoveFX(transform);
	}
}
