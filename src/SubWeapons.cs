using UnityEngine;

/// <summary>
/// The sub's torpedoes, deck gun and decoys ("Sub" object). The target is the convoy ship the
/// current camera looks at; its firing solution (m_targetAccuracy) builds while it is held.
/// </summary>
public class SubWeapons : MonoBehaviour
{
	public GameObject m_targetObject;
	public GameObject m_lastTargetObject;	// last frame's target; cleared to restart the solution
	public float m_targetAccuracy;			// 0..1, 1 is a full firing solution

	// Defaults for a mission; a patrol or a challenge sets its own in Start.
	public int m_torpedoCount = 14;
	public int m_shellCount = 160;
	public int m_decoyCount = 6;

	public float m_solutionTime = 10f;	// seconds on target for a full solution
	public float m_maxAimError = 10f;	// degrees a torpedo may stray with no solution
	public float m_shellError = 40f;	// metres a shell may land off with no solution
	public float m_fireArc = 45f;		// degrees either side of the bow (or the stern) the tubes can aim
	public float m_spreadAngle = 3f;	// degrees between the torpedoes of a spread
	public int m_spreadCount = 3;
	public float m_decoyTime = 60f;		// seconds a decoy's noise lasts

	public Vector3 m_decoyPosition;		// where the last decoy was let go
	float m_decoyEndTime;
	DeckGunFire m_deckGun;

	private static SubWeapons instance;
	public static SubWeapons Instance
	{
		get {
			if (instance == null){
				GameObject subObj = GameObject.Find("Sub");
				if (subObj){
					instance = subObj.GetComponent<SubWeapons>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Awake()
	{
		// The deck gun sits on the sub or one of its children.
		m_deckGun = GetComponentsInChildren<DeckGunFire>(true)[0];
	}

	void Start()
	{
		if(GameSettings.PatrolMode())
		{
			m_torpedoCount = Patrol.Instance.m_torpedoes;
			m_shellCount = Patrol.Instance.m_shells;
			m_decoyCount = Patrol.Instance.m_decoys;
		}
		else if(GameSettings.ChallengeMode())
		{
			// -1 keeps the default
			Challenge challenge = GameSettings.GetChallenge();
			if(challenge.torpedoCount >= 0) m_torpedoCount = challenge.torpedoCount;
			if(challenge.shellCount >= 0) m_shellCount = challenge.shellCount;
			if(challenge.decoyCount >= 0) m_decoyCount = challenge.decoyCount;
		}
	}

	void Update()
	{
		m_targetObject = FindTarget();
		if(m_targetObject != m_lastTargetObject)
		{
			m_lastTargetObject = m_targetObject;
			m_targetAccuracy = 0f;
		}
		// The solution builds while the sub can see: surfaced, or through the raised periscope.
		else if(m_targetObject && (!SubMovement.Instance.m_submerged || !SubMovement.Instance.m_scopeSubmerged))
		{
			m_targetAccuracy = Mathf.Clamp01(m_targetAccuracy + Time.deltaTime / m_solutionTime);
		}
	}

	/// <summary>
	/// The visible convoy ship nearest the middle of the current camera's view, within it.
	/// </summary>
	GameObject FindTarget()
	{
		Transform cam = CameraSelect.m_currentCamera.transform;
		float bestAngle = CameraSelect.m_currentCamera.GetComponent<Camera>().fieldOfView * 0.5f;
		GameObject best = null;
		foreach(ShipInfo ship in Convoy.Instance.m_convoyShips)
		{
			float angle = Vector3.Angle(cam.forward, ship.transform.position - cam.position);
			if(ship.Visible && angle < bestAngle)
			{
				bestAngle = angle;
				best = ship.gameObject;
			}
		}
		return best;
	}

	static float Bearing(Vector3 dir)
	{
		return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// With computer targeting, the target's bearing off by what the solution still lacks;
	/// otherwise along the first-person view, or the bow.
	/// </summary>
	float AimHeading()
	{
		if(GameSettings.Instance.m_computerTargeting && m_targetObject)
		{
			return Bearing(m_targetObject.transform.position - transform.position)
				+ Random.Range(-1f, 1f) * m_maxAimError * (1f - m_targetAccuracy);
		}
		if(CameraSelect.IsFirstPersonCamera())
		{
			return Bearing(CameraSelect.m_currentCamera.transform.forward);
		}
		return transform.eulerAngles.y;
	}

	/// <summary>
	/// The bow tubes bear within m_fireArc of the bow, the stern tube within m_fireArc of the
	/// stern, while not destroyed.
	/// </summary>
	bool TubesBear(float heading)
	{
		float offBow = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, heading));
		return (offBow <= m_fireArc
		        && SubDamage.Instance.GetDamageState(SubDamage.e_Location.foreTorpedo) < SubDamage.e_DamageState.D)
		    || (offBow >= 180f - m_fireArc
		        && SubDamage.Instance.GetDamageState(SubDamage.e_Location.aftTorpedo) < SubDamage.e_DamageState.D);
	}

	/// <summary>
	/// Whether a tube bears on the target.
	/// </summary>
	public bool GetFireAngleIsValid()
	{
		return TubesBear(Bearing(m_targetObject.transform.position - transform.position));
	}

	public static void FireTorpedo()
	{
		Instance.FireTorpedoes(1);
	}

	public static void FireTorpedoSpread()
	{
		if(Instance.FireTorpedoes(Instance.m_spreadCount) > 0)
		{
			GameStats.currentConvoy.spreadsFired++;
		}
	}

	/// <summary>
	/// Fires up to count torpedoes fanned m_spreadAngle apart about the aim heading; returns how many
	/// went. Only a full solution hands the torpedoes their target.
	/// </summary>
	int FireTorpedoes(int count)
	{
		float heading = AimHeading();
		if(!TubesBear(heading))
		{
			return 0;
		}
		GameObject target = (m_targetAccuracy >= 1f && GameSettings.Instance.m_computerTargeting) ? m_targetObject : null;
		int fired = Mathf.Min(count, m_torpedoCount);
		for(int i = 0; i < fired; i++)
		{
			Torpedo.Launch(transform.position, heading + (i - (fired - 1) * 0.5f) * m_spreadAngle, target);
		}
		m_torpedoCount -= fired;
		GameStats.currentConvoy.torpedoesFired += fired;
		KeepPatrolAmmo();
		return fired;
	}

	/// <summary>
	/// Surfaced only: a shell at the target, led by its speed over the shell's flight and off by
	/// what the solution still lacks.
	/// </summary>
	public void FireDeckGun()
	{
		if(m_shellCount == 0 || !m_targetObject || SubMovement.Instance.m_submerged || !m_deckGun.CanFire()
		|| SubDamage.Instance.GetDamageState(SubDamage.e_Location.deckGun) >= SubDamage.e_DamageState.D)
		{
			return;
		}
		Vector3 position = m_targetObject.transform.position;
		position += m_targetObject.transform.forward * m_targetObject.GetComponent<ShipInfo>().Speed * m_deckGun.GetTimeOfFlight(position);
		Vector2 error = Random.insideUnitCircle * m_shellError * (1f - m_targetAccuracy);
		position += new Vector3(error.x, 0f, error.y);

		m_deckGun.FireDeckGun(position);
		m_shellCount--;
		GameStats.currentConvoy.shellsFired++;
		KeepPatrolAmmo();
	}

	/// <summary>
	/// Submerged only: the decoy's noise stays where it was let go for m_decoyTime, and answers the
	/// escorts' pings that reach it in the sub's place.
	/// </summary>
	public void FireDecoy()
	{
		if(m_decoyCount == 0 || !SubMovement.Instance.m_submerged)
		{
			return;
		}
		m_decoyPosition = transform.position;
		m_decoyEndTime = Time.timeSinceLevelLoad + m_decoyTime;
		m_decoyCount--;
		GameStats.currentConvoy.decoysFired++;
		KeepPatrolAmmo();
	}

	/// <summary>
	/// Whether the last decoy still makes its noise.
	/// </summary>
	public bool DecoyLive()
	{
		return Time.timeSinceLevelLoad < m_decoyEndTime;
	}

	/// <summary>
	/// A patrol carries what is left into its next encounter.
	/// </summary>
	void KeepPatrolAmmo()
	{
		if(GameSettings.PatrolMode())
		{
			Patrol.Instance.m_torpedoes = m_torpedoCount;
			Patrol.Instance.m_shells = m_shellCount;
			Patrol.Instance.m_decoys = m_decoyCount;
		}
	}
}
