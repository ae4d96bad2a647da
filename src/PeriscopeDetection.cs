/*
 * Lets a surface ship spot the player's raised periscope by building up a detection timer each
 * frame while every condition holds, and resetting it to zero the moment any condition fails. The
 * conditions are checked in order: detection is enabled, the ship is not sinking, it is not in a
 * surface attack, the sub is at or above scope depth with the scope up, and the sub is within
 * range. When the timer reaches a threshold scaled by distance, the convoy escorts are alerted,
 * and below Sim difficulty the player is also warned.
 */
using UnityEngine;

public class PeriscopeDetection : MonoBehaviour 
{
	public float		m_detectPeriscopeMaxDist;
	public float 		m_detectPeriscopeTimeAtMax;
	public float		m_detectPeriscopeSubSpeedMultiplier;
	private float		m_detectPeriscopeCurrentTime;
	/// <summary>
	/// Squared range, so the per-frame range test needs no square root; it is set once in Start, so
	/// later changes to m_detectPeriscopeMaxDist are not picked up.
	/// </summary>
	private float		m_detectPeriscopeMaxDistSq;
	private ConvoyDestroyer	m_destroyerScript;
	private ShipInfo 	m_shipInfoScript;
	private bool		m_enabled;
	
	private void Awake()
	{
		m_enabled = true;
	}
	
	private void Start () 
	{
		m_shipInfoScript = GetComponent<ShipInfo>();
		m_destroyerScript = GetComponent<ConvoyDestroyer>();
		m_detectPeriscopeCurrentTime = 0;
		m_detectPeriscopeMaxDistSq = m_detectPeriscopeMaxDist*m_detectPeriscopeMaxDist;
	}
	
	private void Update () 
	{
		if (!m_enabled)
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}

		if (m_shipInfoScript && m_shipInfoScript.IsSinking())
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}
		
		if (m_destroyerScript && m_destroyerScript.IsSurfaceAttack())
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}
		
		// The cast truncates the sub's height toward zero before it is compared with the scope
		// depth target.
		if ((int)SubMovement.Instance.transform.position.y < SubMovement.m_depthTargets[(int)SubMovement.Depths.Scope])
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}

		if (!SubMovement.Instance.m_scopeUp)
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}
		
		Vector3 distVector = SubMovement.Instance.transform.position - transform.position;
		if (distVector.sqrMagnitude > m_detectPeriscopeMaxDistSq)
		{
			m_detectPeriscopeCurrentTime = 0;
			return;
		}
		
		float speedPercent = Mathf.Clamp01(Mathf.Abs(SubMovement.m_speedValue));
		// Sub speed blends the timer rate from 1 up to the multiplier; with a multiplier of 3 at
		// half speed, the timer runs at 1 + 2 × 0.5 = 2 times real time.
		float speedFactor = 1.0f + (m_detectPeriscopeSubSpeedMultiplier - 1.0f) * speedPercent;
		m_detectPeriscopeCurrentTime += Time.deltaTime * speedFactor;
		
		// The threshold scales linearly with distance: with a max distance of 1000 and 10 s at
		// max, a ship 500 away needs 5 s, never less than 2 s, and Easy raises that to 7.5 s.
		float timeToDetect = m_detectPeriscopeTimeAtMax * (distVector.magnitude/m_detectPeriscopeMaxDist);
		timeToDetect = Mathf.Clamp(timeToDetect,2.0f,m_detectPeriscopeTimeAtMax);
		
		if (GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
		{
			timeToDetect *= 1.5f;
		}
	
		if (m_detectPeriscopeCurrentTime >= timeToDetect && !GameSettings.Instance.m_ignoreSub)
		{
			Convoy.Instance.AlertEscorts(SubMovement.Instance.transform.position);
			
			if(GameSettings.Difficulty < GameSettings.e_Difficulty.Sim)
			{
				string spotter = m_shipInfoScript ? m_shipInfoScript.GetDisplayName() : "an unidentified ship";
				if(SubMovement.Instance.transform.position.y > -4.0f)
				{
					Notifications.WarnPlayer("Submarine seen!","Your sub was spotted on the surface by " + spotter);
				}
				else
				{
					Notifications.WarnPlayer("Periscope seen!","Your periscope was spotted by " + spotter);
				}
				
			}
			 
			// Subtracting instead of zeroing keeps detection running, so a sub that stays exposed
			// is reported again after about 3 more scaled seconds.
			m_detectPeriscopeCurrentTime -= 3.0f;
		}	
	}
	
	public void EnableDetection()
	{
		m_enabled = true;
	}
	
	public void DisableDetection()
	{
		m_enabled = false;
	}
}
