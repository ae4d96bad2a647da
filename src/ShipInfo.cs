using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// What a ship is and what the sub knows of it; on every convoy ship and on the "Sub". Damage to a
/// convoy ship alerts the escorts and at 0 health sinks it; damage to the sub goes to SubDamage and
/// at 0 health ends the game. A convoy ship that drops out of the sub's sight leaves a
/// LastKnownPosition marker.
/// </summary>
public class ShipInfo : MonoBehaviour
{
	public enum RoleType
	{
		None,
		Transport,
		Escort
	}

	// set on the prefab
	public string Type;			// class of ship, also the key of ShipDatabase's type index
	public RoleType Role;
	public int Level;			// ShipDatabase level: 2 is the rare large transport
	public GameSettings.e_Difficulty m_minDifficulty = GameSettings.e_Difficulty.Easy;
	public float maxSpeed = 10f;
	public float maxHealth = 100f;
	public int Displacement;	// tonnes
	public float Length = 100f;	// world units, bow to stern
	public string[] m_names = new string[0];	// names GetRandomName picks from
	public string m_engineClip = "ShipEngine";
	public float m_visualRange = 3000f;	// how far the sub can see it by day (half at night)
	public float m_infoInterval = 3f;	// seconds in sight for each step of m_knownInfoLevel
	public float m_sinkRate = 1f;		// units per second it goes down while sinking
	public float m_sinkDepth = 30f;		// depth at which it has sunk
	public float m_sunkEndDelay = 3f;	// seconds from the sub's sinking to the game over

	public Convoy m_convoy;
	public string Name;
	public float Range;		// from the sub, set by UpdateInfo
	public float Bearing;	// compass bearing from the sub to the ship
	public float Heading;
	public bool Visible;	// seen from the sub
	public bool m_identifed;
	public int m_knownInfoLevel;	// 0..5: bearing, range, heading, speed, class

	float m_speed;
	float m_health;
	bool m_sinking;
	bool m_isSub;
	float m_seenTime;
	Vector3 m_subSighting;
	GameObject m_engineSound;
	LastKnownPosition m_marker;

	void Awake()
	{
		m_health = maxHealth;
		m_isSub = GetComponent<SubMovement>() != null;
	}

	/// <summary>
	/// The ShipInfo on the component's object or the nearest parent that has one.
	/// </summary>
	public static ShipInfo Get(Component c)
	{
		Transform t = c.transform;
		ShipInfo info = t.GetComponent<ShipInfo>();
		while(!info && t.parent)
		{
			t = t.parent;
			info = t.GetComponent<ShipInfo>();
		}
		return info;
	}

	/// <summary>
	/// 0 while sinking.
	/// </summary>
	public float Speed
	{
		get { return m_sinking ? 0f : m_speed; }
		set { m_speed = value; }
	}

	public void SetSpeed(float speed)
	{
		m_speed = speed;
	}

	public float Health
	{
		get { return m_health; }
	}

	public bool IsSinking()
	{
		return m_sinking;
	}

	public Vector3 GetSubSighting()
	{
		return m_subSighting;
	}

	public void SetSubSighting(Vector3 position)
	{
		m_subSighting = position;
	}

	/// <summary>
	/// The name once identified, else the class once known, else its role.
	/// </summary>
	public string GetDisplayName()
	{
		if(m_identifed)
		{
			return Name;
		}
		if(m_knownInfoLevel >= 5)
		{
			return Type;
		}
		return "an unidentified " + Role.ToString().ToLower();
	}

	/// <summary>
	/// A name from m_names not yet used in this convoy; the class and a number when none is left.
	/// </summary>
	public string GetRandomName(ArrayList used)
	{
		ArrayList free = new ArrayList();
		foreach(string n in m_names)
		{
			if(!used.Contains(n))
			{
				free.Add(n);
			}
		}
		if(free.Count == 0)
		{
			return Type + " " + (used.Count + 1);
		}
		return (string)free[UnityEngine.Random.Range(0, free.Count)];
	}

	/// <summary>
	/// A box around the hull for touches to pick the ship.
	/// </summary>
	public void AddTouchCollision()
	{
		BoxCollider box = gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(Length * 0.25f, Length * 0.25f, Length) / transform.localScale.x;
	}

	/// <summary>
	/// The engine's noise, looping, carried with the ship.
	/// </summary>
	public void AddSound()
	{
		m_engineSound = SoundManager.Instance.PlayClip(m_engineClip, true);
		m_engineSound.transform.parent = transform;
		m_engineSound.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Range, bearing and heading as seen from the sub.
	/// </summary>
	public void UpdateInfo()
	{
		Vector3 d = transform.position - SubMovement.Position;
		d.y = 0f;
		Range = d.magnitude;
		Bearing = Mathf.Repeat(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 360f);
		Heading = transform.eulerAngles.y;
	}

	/// <summary>
	/// Whether a point lies on the hull, widened by margin: within half the length along the keel
	/// and an eighth of it abeam, on the water plane.
	/// </summary>
	public bool IsNear(Vector3 position, float margin)
	{
		Vector3 d = position - transform.position;
		d.y = 0f;
		Vector3 fwd = transform.forward;
		float along = Vector3.Dot(d, fwd);
		float abeam = (d - fwd * along).magnitude;
		return Mathf.Abs(along) <= Length * 0.5f + margin && abeam <= Length * 0.125f + margin;
	}

	/// <summary>
	/// Seconds until the first torpedo aimed at this ship arrives; 0 when none is.
	/// </summary>
	public float GetTimeToTorpedoImpact()
	{
		float time = 0f;
		foreach(Torpedo torpedo in Torpedo.s_running)
		{
			if(torpedo.m_target == gameObject)
			{
				float t = torpedo.GetTimeToTarget();
				if(time == 0f || t < time)
				{
					time = t;
				}
			}
		}
		return time;
	}

	public void ApplyDamage(float amount)
	{
		if(m_sinking)
		{
			return;
		}
		if(m_isSub)
		{
			if(GameSettings.Instance.m_godMode)
			{
				return;
			}
			m_health -= amount;
			int locations = Enum.GetValues(typeof(SubDamage.e_Location)).Length;
			SubDamage.Instance.DamageLocation((SubDamage.e_Location)UnityEngine.Random.Range(0, locations));
			CameraShake.ShakeCamera();
			if(m_health <= 0f)
			{
				m_health = 0f;
				m_sinking = true;
				GameSettings.Instance.GameOver(GameSettings.e_MissionEndState.Sunk, m_sunkEndDelay);
			}
			return;
		}

		m_health = Mathf.Max(m_health - amount, 0f);
		// the hit gives the sub's whereabouts away
		SetSubSighting(SubMovement.Position);
		if(m_health <= 0f)
		{
			m_sinking = true;
		}
		m_convoy.ConvoyDamaged(this);
		if(m_sinking)
		{
			StartCoroutine(Sink());
		}
	}

	/// <summary>
	/// Engines stop and the hull goes down; once under, the convoy and the score card learn of it and
	/// the wreck is removed.
	/// </summary>
	IEnumerator Sink()
	{
		ConvoyCargoShip cargo = GetComponent<ConvoyCargoShip>();
		if(cargo)
		{
			cargo.enabled = false;
		}
		SoundManager.Instance.StopClip(m_engineSound);

		while(transform.position.y > -m_sinkDepth)
		{
			transform.position += Vector3.down * m_sinkRate * Time.deltaTime;
			yield return null;
		}

		m_convoy.ShipSunk(this);
		ScoreCard.AddShip(this);
		if(Visible)
		{
			LeaveMarker();
		}
		if(m_marker)
		{
			m_marker.m_lastKnownSpeed = 0f;
			m_marker.PositionOnly();
		}
		FXManager.Instance.SafeDestroy(transform);
	}

	void Update()
	{
		if(m_isSub)
		{
			return;
		}
		UpdateInfo();

		bool seen = CanBeSeen();
		if(seen && !Visible)
		{
			Visible = true;
			if(m_marker)
			{
				FXManager.Instance.RemoveFX(m_marker.transform);
				m_marker = null;
			}
		}
		else if(!seen && Visible)
		{
			LeaveMarker();
		}

		if(Visible && m_knownInfoLevel < 5)
		{
			m_seenTime += Time.deltaTime;
			m_knownInfoLevel = Mathf.Min(5, Mathf.FloorToInt(m_seenTime / m_infoInterval) + 1);
			m_identifed = m_knownInfoLevel >= 5;
		}
	}

	/// <summary>
	/// Surfaced, or through the periscope above the water, within the range of sight.
	/// </summary>
	bool CanBeSeen()
	{
		if(SubMovement.Instance.m_submerged && SubMovement.Instance.m_scopeSubmerged)
		{
			return false;
		}
		float range = m_visualRange;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night)
		{
			range *= 0.5f;
		}
		return Range <= range;
	}

	/// <summary>
	/// Out of sight: a marker where it was last seen, red for an escort, yellow for a transport.
	/// </summary>
	void LeaveMarker()
	{
		Visible = false;
		Transform t = FXManager.Instance.SpawnFX(FXManager.Instance.m_lastKnownPosition, transform.position);
		if(!t)
		{
			return;
		}
		m_marker = t.GetComponent<LastKnownPosition>();
		m_marker.m_lastKnownHeading = transform.forward;
		m_marker.m_lastKnownSpeed = Speed;
		m_marker.SetColor(Role == RoleType.Escort ? LastKnownPosition.m_red : LastKnownPosition.m_yellow);
	}
}
