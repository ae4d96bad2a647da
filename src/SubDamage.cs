using UnityEngine;

/// <summary>
/// Damage to the sub's parts ("Sub" object). Each hit on a location raises its state one step and
/// shows the damage map. The crew repairs Nominal damage; a destroyed part (D) stays out of action,
/// in a patrol until its next resupply.
/// </summary>
public class SubDamage : MonoBehaviour
{
	/// <summary>
	/// Names match the parts of the damage map's hull model, ignoring case.
	/// </summary>
	public enum e_Location
	{
		foreTorpedo,
		aftTorpedo,
		periscope,
		deckGun,
		engine,
		flooding
	}

	public enum e_DamageState
	{
		Undamaged,
		Nominal,	// hit but working
		D			// destroyed
	}

	public class LocationDamage
	{
		public string name;
		public string description;
		public e_Location location;
		public bool surfaceRepairOnly;
		public e_DamageState state;
		public float repairTimeLeft;

		public LocationDamage(e_Location loc, string locName, string desc, bool surfaceOnly)
		{
			location = loc;
			name = locName;
			description = desc;
			surfaceRepairOnly = surfaceOnly;
		}
	}

	public float m_repairTime = 60f;	// seconds the crew takes to repair Nominal damage

	const float CrushEndDelay = 3f;		// seconds from the implosion to the game over

	// Indexed by e_Location; made with the component, so GetDamageState works before Awake.
	LocationDamage[] m_locations = {
		new LocationDamage(e_Location.foreTorpedo, "Bow torpedo tubes", "Destroyed, they fire no torpedoes ahead.", false),
		new LocationDamage(e_Location.aftTorpedo, "Stern torpedo tube", "Destroyed, it fires no torpedoes astern.", false),
		new LocationDamage(e_Location.periscope, "Periscope", "Destroyed, it cannot be used.", true),
		new LocationDamage(e_Location.deckGun, "Deck gun", "Destroyed, it cannot fire.", true),
		new LocationDamage(e_Location.engine, "Engines", "Destroyed, top speed is halved.", false),
		new LocationDamage(e_Location.flooding, "Pressure hull", "Flooding: you cannot disengage until it is repaired.", true)
	};

	private static SubDamage instance;
	public static SubDamage Instance
	{
		get {
			if (instance == null){
				GameObject subObj = GameObject.Find("Sub");
				if (subObj){
					instance = subObj.GetComponent<SubDamage>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Start()
	{
		// Parts a patrol lost in earlier encounters are still out.
		if(GameSettings.PatrolMode())
		{
			foreach(e_Location loc in Patrol.Instance.m_subDestroyedLocations)
			{
				m_locations[(int)loc].state = e_DamageState.D;
			}
		}
	}

	void Update()
	{
		foreach(LocationDamage locdmg in m_locations)
		{
			if(locdmg.state == e_DamageState.Nominal
			&& (!locdmg.surfaceRepairOnly || !SubMovement.Instance.m_submerged))
			{
				locdmg.repairTimeLeft -= Time.deltaTime;
				if(locdmg.repairTimeLeft <= 0f)
				{
					locdmg.state = e_DamageState.Undamaged;
				}
			}
		}
	}

	public e_DamageState GetDamageState(e_Location loc)
	{
		return m_locations[(int)loc].state;
	}

	public void DamageLocation(e_Location loc)
	{
		LocationDamage locdmg = m_locations[(int)loc];
		if(locdmg.state < e_DamageState.D)
		{
			locdmg.state++;
			locdmg.repairTimeLeft = m_repairTime;

			if(locdmg.state == e_DamageState.D)
			{
				if(GameSettings.PatrolMode())
				{
					Patrol.Instance.m_subDestroyedLocations.Add(loc);
				}
				// A destroyed periscope takes its view with it.
				if(loc == e_Location.periscope && CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope)
				{
					CameraSelect.SelectCamera(CameraSelect.GetCurrentFirstPersonCameraType());
				}
			}
		}
		GUIDamageMap.Instance.Display(locdmg);
	}

	/// <summary>
	/// The hull gives way: the implosion plays and the game ends, sunk.
	/// </summary>
	public static void CrushSub()
	{
		ImplosionEffect.Implode();
		GameSettings.Instance.GameOver(GameSettings.e_MissionEndState.Sunk, CrushEndDelay);
	}
}
