using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A deck gun, on a convoy ship or on the sub. A shell lands where it was aimed after its time of
/// flight and damages the ship, or the surfaced sub, it lands on; hits on the other side are counted
/// in GameStats.
/// </summary>
public class DeckGunFire : MonoBehaviour
{
	public float m_reloadTime = 4f;		// seconds between shells
	public float m_shellSpeed = 300f;	// units per second
	public float m_damage = 10f;
	public float m_hitRadius = 5f;		// how far off the hull a shell still does damage

	private float m_nextFireTime;
	private ShipInfo m_owner;

	void Start()
	{
		m_owner = ShipInfo.Get(this);
	}

	public bool CanFire()
	{
		return Time.time >= m_nextFireTime;
	}

	public float GetTimeOfFlight(Vector3 target)
	{
		return Vector3.Distance(transform.position, target) / m_shellSpeed;
	}

	public void FireDeckGun(Vector3 target)
	{
		m_nextFireTime = Time.time + m_reloadTime;
		StartCoroutine(Shell(target, GetTimeOfFlight(target)));
	}

	IEnumerator Shell(Vector3 target, float timeOfFlight)
	{
		yield return new WaitForSeconds(timeOfFlight);

		ShipInfo sub = ShipInfo.Get(SubMovement.Instance);
		bool fromSub = (m_owner == sub);
		List<ShipInfo> ships = new List<ShipInfo>(Convoy.Instance.m_convoyShips);
		if(!SubMovement.Instance.m_submerged)
		{
			ships.Add(sub);
		}
		foreach(ShipInfo ship in ships)
		{
			if(ship == m_owner || !ship.IsNear(target, m_hitRadius))
			{
				continue;
			}
			if(fromSub)
			{
				GameStats.currentConvoy.shellsHit++;
			}
			else if(ship == sub)
			{
				GameStats.currentConvoy.enemyShellsHit++;
			}
			ship.ApplyDamage(m_damage);
			break;
		}
	}
}
