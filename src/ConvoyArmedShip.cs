using UnityEngine;

public class ConvoyArmedShip : MonoBehaviour 
{
	public float m_attackDistance;
	public int m_homeInShells; // number of shells to use to attempt to hit sub
	public float m_homeInError; // while firing, scale error to zero by the above shells
	
	private DeckGunFire m_deckGun;
	private GameObject m_playerSub;
	
	private float m_shellLastFiredTime;
	private int m_shellsFiredSinceAttackStart;
	
	private float m_lastSpottedTime;
	private ShipInfo m_shipInfoScript;
	
	private void Start()
	{
		m_playerSub = GameObject.Find("Sub");
		m_deckGun = GetComponent<DeckGunFire>();
		m_shipInfoScript = GetComponent<ShipInfo>();
		
		m_shellLastFiredTime = 0f;
		m_shellsFiredSinceAttackStart = 0;
		
		m_lastSpottedTime = -60f;	// never spotted: outside the 60-second alert window
	}
	
	private void Update()
	{
		UpdateFire();
	}
	
	private void UpdateFire()
	{
		if(m_shipInfoScript.IsSinking())
		{
			return;
		}
		if(!m_deckGun.CanFire())
		{
			return;
		}
		if(GameSettings.Instance.m_ignoreSub)
		{
			return;
		}
		if(m_playerSub.transform.position.y < -2f)		// sub not surfaced
		{
			return;
		}
		
		Vector3 dir = m_playerSub.transform.position
				- transform.position;
		float distance = dir.magnitude;
		// Beyond this range, no other checks run.
		if(distance > m_attackDistance + 500f)			// 500 yards for convoy destroyer to get in position? magic number?
		{
			return;
		}
		
		float attackDistance = m_attackDistance;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night)
		{
			attackDistance *= 0.5f;
		}
		
		// Within 60 seconds of a sighting, the ship fires out to the +500 range even when the sub
		// is beyond attackDistance.
		bool isAlertShip = ((Time.timeSinceLevelLoad - m_lastSpottedTime) < 60);		// convoy ship sighted sub recently?
		if(distance > attackDistance && !isAlertShip)	// outside attack range
		{
			return; // no shells for you
		}
		
		// lead target by shell v distance..
		Vector3 position = m_playerSub.transform.position;
		float timeOfFlight = m_deckGun.GetTimeOfFlight(position);
		Vector3 travelAtTimeOfFlight = m_playerSub.transform.forward*SubMovement.Instance.m_speed*timeOfFlight;
		position += travelAtTimeOfFlight;
		position.y = 1f;
		
		// A 60-second gap resets the home-in sequence, so a new engagement starts with full error.
		if(Time.timeSinceLevelLoad - m_shellLastFiredTime > 60f) // time since we last fired
		{
			// reset we have stopped attacking for several converations (tunes)
			m_shellsFiredSinceAttackStart = 0;
		}
		m_shellLastFiredTime = Time.timeSinceLevelLoad;
		
		// shells are sometimes increased - but they should
		// also be more accurate, it's weird why you're suddenly
		// close to hitting the sub. Coarse testing suggests night bias causes 2 convoy ships
		// to destroy sub in under a few conversations for the player
		int attackHomeInShells = m_homeInShells;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night)
		{
			attackHomeInShells *= 2;
		}
		// implement home in
		if(m_shellsFiredSinceAttackStart <= attackHomeInShells)
		{
			float linearDistRatio = distance / m_attackDistance;
			linearDistRatio = Mathf.Clamp01(linearDistRatio);
			
			// Error shrinks linearly from m_homeInError to zero over the home-in shells, scaled by
			// distance ratio. Example: error 40, 4 shells, 2 fired, at half range gives
			// (40-20)*0.5 = 10.
			float error = (m_homeInError - ((m_homeInError * m_shellsFiredSinceAttackStart) / attackHomeInShells) );
			error *= linearDistRatio;

			float angle = Random.Range(0.0f, Mathf.PI * 2.0f);		// Polar coords cos(theta), sin(theta)
			Vector3 polarError = new Vector3();
			polarError.x = Mathf.Sin(angle);
			polarError.z = Mathf.Cos(angle);
			polarError *= error;
			position += polarError;
		}
		
		GameStats.currentConvoy.enemyShellsFired++;
		m_deckGun.FireDeckGun(position);
		m_shellsFiredSinceAttackStart++;
	}
	
	public void SubSighted(Vector3 pos)
	{
		m_lastSpottedTime = Time.timeSinceLevelLoad;
	}
}
