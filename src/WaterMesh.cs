using UnityEngine;

/// <summary>
/// The low-detail sea ("Water_Low"): the height of its waves about the mean sea level at a point.
/// </summary>
public class WaterMesh : MonoBehaviour
{
	public float m_waveHeight = 0.5f;	// metres from the mean level to a crest
	public float m_waveLength = 40f;	// metres
	public float m_waveSpeed = 6f;		// metres per second

	/// <summary>
	/// Two crossing swells running with time, each half the wave height.
	/// </summary>
	public float GetHeightAtPoint(Vector3 pos)
	{
		float k = 2f * Mathf.PI / m_waveLength;
		float phase = k * m_waveSpeed * Time.time;
		return m_waveHeight * 0.5f * (Mathf.Sin(k * pos.x + phase) + Mathf.Sin(k * 0.7f * pos.z + 0.8f * phase));
	}
}
