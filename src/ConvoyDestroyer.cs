using UnityEngine;

/// <summary>
/// Escort AI. Idle, it sails with the convoy; told of the sub it hunts toward the sighting at full
/// speed, pinging with sonar and dropping depth charges over a fresh contact, or runs at a surfaced
/// sub in sight. Without contact for m_disengageTime it is ready to give up, and the convoy sends it
/// back to its station.
/// </summary>
public class ConvoyDestroyer : MonoBehaviour
{
	public enum e_destroyerState
	{
		idle,			// with the convoy
		hunting,		// toward the last sighting
		surfaceAttack,	// at the surfaced sub in sight
		rejoinConvoy	// back to its station
	}

	public e_destroyerState m_state = e_destroyerState.idle;

	public float m_turnRate = 6f;			// degrees per second
	public float m_acceleration = 1f;		// units per second per second
	public float m_sonarRange = 800f;		// also the range inside which the player can't disengage
	public float m_sightRange = 2000f;		// sees a surfaced sub this far by day (half at night)
	public float m_pingInterval = 6f;
	public float m_noiseDeafTime = 5f;		// sonar hears nothing this long after a depth charge
	public float m_disengageTime = 120f;	// seconds without contact before it may give up
	public float m_depthChargeRange = 30f;	// starts a pattern this near a fresh contact
	public float m_depthChargeInterval = 20f;
	public int m_depthChargeCount = 3;
	public float m_depthChargeSpacing = 25f;	// run between charges
	public float m_stationDistance = 50f;	// back on station this near

	private ShipInfo m_shipInfo;
	private Pathing m_pathing;
	private float m_speed;
	private float m_escortSpeed;
	private Vector3 m_station;			// where it would be had it stayed with the convoy
	private float m_stationHeading;
	private float m_lastContactTime;
	private float m_pingTimer;
	private float m_depthChargeTimer;
	private int m_chargesLeft;
	private float m_chargeDistance;

	void Awake()
	{
		m_shipInfo = GetComponent<ShipInfo>();
		m_pathing = GetComponent<Pathing>();
	}

	void Start()
	{
		m_station = transform.position;
		m_stationHeading = transform.eulerAngles.y;
		m_speed = m_escortSpeed;
	}

	public void SetState(e_destroyerState state)
	{
		m_state = state;
		m_pingTimer = 0f;
	}

	/// <summary>
	/// Cruises at the convoy's speed, or its own top speed if slower.
	/// </summary>
	public void SetEscortSpeed()
	{
		m_escortSpeed = Mathf.Min(m_shipInfo.m_convoy.m_speed, m_shipInfo.maxSpeed);
	}

	public void SubSighted(Vector3 pos)
	{
		if(m_shipInfo.IsSinking() || GameSettings.Instance.m_ignoreSub)
		{
			return;
		}
		m_shipInfo.SetSubSighting(pos);
		m_lastContactTime = Time.timeSinceLevelLoad;
		if(!IsEngaged())
		{
			SetState(e_destroyerState.hunting);
		}
	}

	public bool IsEngaged()
	{
		return m_state == e_destroyerState.hunting || m_state == e_destroyerState.surfaceAttack;
	}

	public bool IsSurfaceAttack()
	{
		return m_state == e_destroyerState.surfaceAttack;
	}

	public bool CanRejoinConvoy()
	{
		return IsEngaged() && !m_shipInfo.IsSinking();
	}

	/// <summary>
	/// The share of m_disengageTime still to go without contact before it may give up; 0 when not
	/// engaged.
	/// </summary>
	public float UnitTimeToDisengage()
	{
		if(!IsEngaged())
		{
			return 0f;
		}
		return Mathf.Clamp01(1f - (Time.timeSinceLevelLoad - m_lastContactTime) / m_disengageTime);
	}

	/// <summary>
	/// The sub is outside this escort's sonar range (the HUD's red circle), or the escort is sinking.
	/// </summary>
	public bool OkayToDisengage()
	{
		return m_shipInfo.IsSinking() || FlatDistance(SubMovement.Position) > m_sonarRange;
	}

	float FlatDistance(Vector3 point)
	{
		Vector3 d = point - transform.position;
		d.y = 0f;
		return d.magnitude;
	}

	void Update()
	{
		if(m_shipInfo.IsSinking())
		{
			return;
		}

		// the station sails on as an idle escort would
		m_stationHeading = Mathf.MoveTowardsAngle(m_stationHeading, Convoy.Instance.m_heading, 1f * Time.deltaTime);
		if(m_state == e_destroyerState.idle)
		{
			m_station = transform.position;
		}
		else
		{
			m_station += Quaternion.Euler(0f, m_stationHeading, 0f) * Vector3.forward * m_escortSpeed * Time.deltaTime;
		}

		switch(m_state)
		{
		case e_destroyerState.idle:
			Steer(m_stationHeading, m_escortSpeed);
			break;

		case e_destroyerState.hunting:
			if(SubInSight())
			{
				SetState(e_destroyerState.surfaceAttack);
				break;
			}
			SteerTo(m_shipInfo.GetSubSighting());
			UpdateSonar();
			UpdateDepthCharges();
			break;

		case e_destroyerState.surfaceAttack:
			if(!SubInSight())
			{
				SetState(e_destroyerState.hunting);
				break;
			}
			SubSighted(SubMovement.Position);
			SteerTo(SubMovement.Position);
			break;

		case e_destroyerState.rejoinConvoy:
			SteerTo(m_station);
			if(FlatDistance(m_station) < m_stationDistance)
			{
				SetState(e_destroyerState.idle);
			}
			break;
		}
	}

	bool SubInSight()
	{
		float range = m_sightRange;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night)
		{
			range *= 0.5f;
		}
		return !SubMovement.Instance.m_submerged && !GameSettings.Instance.m_ignoreSub
			&& FlatDistance(SubMovement.Position) <= range;
	}

	void SteerTo(Vector3 point)
	{
		Vector3 d = point - transform.position;
		Steer(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, m_shipInfo.maxSpeed);
	}

	void Steer(float heading, float speed)
	{
		float maxTurn = m_turnRate * Time.deltaTime;
		float turn = Mathf.Clamp(Mathf.DeltaAngle(transform.eulerAngles.y, heading), -maxTurn, maxTurn);
		transform.Rotate(0f, turn, 0f);
		m_speed = Mathf.MoveTowards(m_speed, speed, m_acceleration * Time.deltaTime);
		transform.position += transform.forward * m_speed * Time.deltaTime;
		m_shipInfo.SetSpeed(m_speed);

		if(m_pathing)
		{
			m_pathing.ReportSpeed(m_speed);
			m_pathing.ReportTurnRate(Time.deltaTime > 0f ? turn / Time.deltaTime : 0f);
		}
	}

	/// <summary>
	/// Pings every m_pingInterval; a live decoy, or else the sub, inside sonar range answers unless a blast has just deafened
	/// the sonar. Rings show with GameSettings.m_visibleSonar.
	/// </summary>
	void UpdateSonar()
	{
		m_pingTimer -= Time.deltaTime;
		if(m_pingTimer > 0f)
		{
			return;
		}
		m_pingTimer = m_pingInterval;

		bool visible = GameSettings.Instance.m_visibleSonar;
		if(visible)
		{
			Transform ring = FXManager.Instance.SpawnFX(FXManager.Instance.m_pingRing, transform.position);
			if(ring)
			{
				ring.GetComponent<PingRing>().m_maxRange = m_sonarRange;
			}
		}

		// a live decoy in range answers in the sub's place
		SubWeapons weapons = SubWeapons.Instance;
		bool decoy = weapons.DecoyLive() && FlatDistance(weapons.m_decoyPosition) <= m_sonarRange;
		Vector3 contact = decoy ? weapons.m_decoyPosition : SubMovement.Position;
		float distance = FlatDistance(contact);
		if(distance > m_sonarRange || Time.timeSinceLevelLoad - DepthCharge.s_lastNoiseTime < m_noiseDeafTime)
		{
			return;
		}
		if(decoy)
		{
			GameStats.currentConvoy.decoyPinged++;
		}
		else
		{
			GameStats.currentConvoy.subPinged++;
		}
		SubSighted(contact);
		if(visible)
		{
			Transform reply = FXManager.Instance.SpawnFX(FXManager.Instance.m_pingRingReply, contact);
			if(reply)
			{
				reply.GetComponent<PingRingReply>().ShowPingBounce(distance / PingRing.m_pingSpeed, m_sonarRange, transform.position);
			}
		}
	}

	/// <summary>
	/// Over a contact no older than two pings, a pattern of charges rolled off along the track across
	/// it, set to the contact's depth.
	/// </summary>
	void UpdateDepthCharges()
	{
		m_depthChargeTimer -= Time.deltaTime;
		Vector3 sighting = m_shipInfo.GetSubSighting();
		if(m_chargesLeft > 0)
		{
			m_chargeDistance -= m_speed * Time.deltaTime;
			if(m_chargeDistance <= 0f)
			{
				DepthCharge.Drop(transform.position, sighting.y);
				m_chargesLeft--;
				m_chargeDistance = m_depthChargeSpacing;
			}
			return;
		}
		if(m_depthChargeTimer > 0f || FlatDistance(sighting) > m_depthChargeRange
		|| Time.timeSinceLevelLoad - m_lastContactTime > m_pingInterval * 2f)
		{
			return;
		}
		m_depthChargeTimer = m_depthChargeInterval;
		m_chargesLeft = m_depthChargeCount;
		m_chargeDistance = 0f;
	}
}
