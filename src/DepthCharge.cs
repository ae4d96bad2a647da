using UnityEngine;

/// <summary>
/// A depth charge an escort drops on a hunted sub: it sinks to its set depth and explodes, damaging
/// the sub by how near it is. The blast deafens the escorts' sonar for a while (s_lastNoiseTime).
/// </summary>
public class DepthCharge : MonoBehaviour
{
	public static float s_lastNoiseTime;	// Time.timeSinceLevelLoad of the last explosion

	public float m_sinkRate = 5f;		// units per second
	public float m_damageRadius = 40f;
	public float m_damage = 40f;		// at the centre of the blast, falling to 0 at m_damageRadius
	private float m_depth;

	public static void Drop(Vector3 position, float depth)
	{
		position.y = 0f;
		GameObject go = new GameObject("DepthCharge");
		go.transform.position = position;
		go.AddComponent<DepthCharge>().m_depth = depth;
		GameStats.currentConvoy.depthChargesDropped++;
	}

	void Update()
	{
		transform.position += Vector3.down * m_sinkRate * Time.deltaTime;
		if(transform.position.y > m_depth)
		{
			return;
		}

		s_lastNoiseTime = Time.timeSinceLevelLoad;
		float distance = Vector3.Distance(transform.position, SubMovement.Position);
		if(distance < m_damageRadius)
		{
			int damage = Mathf.RoundToInt(m_damage * (1f - distance / m_damageRadius));
			GameStats.currentConvoy.depthChargeDamageTaken += damage;
			ShipInfo.Get(SubMovement.Instance).ApplyDamage(damage);
		}
		else if(distance < m_damageRadius * 3f)
		{
			CameraShake.ShakeCamera(0.5f);
		}
		Destroy(gameObject);
	}
}
