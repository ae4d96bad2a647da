using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A running torpedo. Given a target it steers for the point where the target will be, else it runs
/// straight; it hits the first convoy ship whose hull it meets, but explodes only past the arming
/// distance, and with dud torpedoes on (GameSettings.m_dudTorpedoes) some fail.
/// </summary>
public class Torpedo : MonoBehaviour
{
	public static float m_armingDistance = 150f;
	public static List<Torpedo> s_running = new List<Torpedo>();

	public GameObject m_target;
	public float m_speed = 40f;		// units per second
	public float m_range = 6000f;
	public float m_turnRate = 30f;	// degrees per second
	public float m_runningDepth = -3f;
	public float m_damage = 60f;
	public float m_dudChance = 0.3f;

	private Pathing m_targetPath;		// the target's, found once at launch
	private ShipInfo m_targetInfo;
	private float m_distanceRun;
	private bool m_dud;

	/// <summary>
	/// Sends a torpedo from the position on the compass heading, at the target if one is given.
	/// </summary>
	public static Torpedo Launch(Vector3 from, float heading, GameObject target)
	{
		GameObject go = new GameObject("Torpedo");
		Torpedo torpedo = go.AddComponent<Torpedo>();
		from.y = torpedo.m_runningDepth;
		go.transform.position = from;
		go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
		torpedo.m_target = target;
		if(target)
		{
			torpedo.m_targetPath = target.GetComponent<Pathing>();
			torpedo.m_targetInfo = target.GetComponent<ShipInfo>();
		}
		torpedo.m_dud = GameSettings.Instance.m_dudTorpedoes && Random.value < torpedo.m_dudChance;
		s_running.RemoveAll(t => t == null);	// those a level load took
		s_running.Add(torpedo);
		return torpedo;
	}

	public void OnApplicationQuit()
	{
		s_running.Clear();
	}

	/// <summary>
	/// Where the target will be when the torpedo gets there, from its projected track.
	/// </summary>
	Vector3 GetAimPoint()
	{
		Vector3 aim = m_target.transform.position;
		for(int i = 0; i < 3; i++)
		{
			float t = FlatDistance(aim) / m_speed;
			aim = m_targetPath ? m_targetPath.GetProjectedPosition(t) : m_target.transform.position + m_target.transform.forward * m_targetInfo.Speed * t;
		}
		return aim;
	}

	float FlatDistance(Vector3 point)
	{
		Vector3 d = point - transform.position;
		d.y = 0f;
		return d.magnitude;
	}

	public float GetTimeToTarget()
	{
		return FlatDistance(GetAimPoint()) / m_speed;
	}

	void Update()
	{
		if(m_target)
		{
			Vector3 d = GetAimPoint() - transform.position;
			float turn = Mathf.DeltaAngle(transform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
			float maxTurn = m_turnRate * Time.deltaTime;
			transform.Rotate(0f, Mathf.Clamp(turn, -maxTurn, maxTurn), 0f);
		}
		float step = m_speed * Time.deltaTime;
		transform.position += transform.forward * step;
		m_distanceRun += step;

		foreach(ShipInfo ship in Convoy.Instance.m_convoyShips)
		{
			if(!ship.IsSinking() && ship.IsNear(transform.position, 0f))
			{
				Hit(ship);
				return;
			}
		}
		if(m_distanceRun >= m_range)
		{
			End();
		}
	}

	void Hit(ShipInfo ship)
	{
		if(m_distanceRun >= m_armingDistance && !m_dud)
		{
			GameStats.currentConvoy.torpedoesHit++;
			ship.ApplyDamage(m_damage);
		}
		End();
	}

	void End()
	{
		s_running.Remove(this);
		Destroy(gameObject);
	}
}
