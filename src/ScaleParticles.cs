/*
 * Adjusts a particle effect once per second from its owner's state. It can remove the effect past
 * a depth limit; switch emission off by speed, time, depth or a debug toggle; and scale the root
 * system's emission rate, start speed and start size. Scaling by time overrides scaling by speed.
 * Removal waits until all collected systems have no live particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScaleParticles : MonoBehaviour
{
	/// <summary>
	/// Base values come from the root ParticleSystem only; child systems are never scaled.
	/// </summary>
	private float	m_baseEmissionRate;
	private float	m_baseSpeed;
	private float	m_baseSize;

	private ShipInfo	shipInfo;

	public 	bool	m_destroyAtMinDepth;
	public	int		m_minDepth;
	public 	bool	m_disableAtMinDepth = true;								//Should this FX disable when I go above a certain depth?
	public	bool	m_disableAtMaxDepth;
	public 	bool	m_destroyAtMaxDepth;
	public	int		m_maxDepth;
	
	public	bool	m_scaleByTime;
	public	float	m_maxTime;
	private	float	m_scaleTimer;
	
	public 	bool 	m_scaleBySpeed;
	public 	bool 	m_scaleEmissionRate;						//"Scale by" for the emission rate
	public 	bool	m_scaleSpeed;								//"Scale by" for the speed of the particles
	public 	bool 	m_scaleSize;								//"Scale by" for the size of the particles
	/// <summary>
	/// Taken from ShipInfo, or 15 when there is none.
	/// </summary>
	private float	m_maxSpeed;
	/// <summary>
	/// Throttles the checks below to one per second; because it starts at 0, the first frame runs
	/// them at once.
	/// </summary>
	private float	m_updateTimer;
	
	private List<ParticleSystem> m_particleSystems;

	// Use this for initialization
	void Start () 
	{
		shipInfo = ShipInfo.Get(this);
		if(shipInfo)
		{
			m_maxSpeed = shipInfo.maxSpeed;
		}
		else
		{
			m_maxSpeed = 15;
		}

		ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
		m_particleSystems = new List<ParticleSystem>();
		m_particleSystems.AddRange(particleSystems);
		
		if (GetComponent<ParticleSystem>())
		{
			m_particleSystems.Add(GetComponent<ParticleSystem>());
			
			m_baseEmissionRate = GetComponent<ParticleSystem>().emissionRate;
			m_baseSpeed = GetComponent<ParticleSystem>().startSpeed;
			m_baseSize = GetComponent<ParticleSystem>().startSize;
		}
		
		if(m_scaleByTime)
		{
			m_scaleTimer = m_maxTime;
		}
	}
	
	void Update () 
	{
		if(m_scaleByTime)
		{
			// The time countdown runs every frame, not only on the one-second checks.
			m_scaleTimer -= Time.deltaTime;
		}
		
		m_updateTimer -= Time.deltaTime;
		if (m_updateTimer > 0)
		{
			return;
		}
		
		m_updateTimer = 1.0f;
		
		// Positions are rounded to whole units before being compared with the depth limits.
		if((m_destroyAtMinDepth && Mathf.Round(transform.position.y) <= m_minDepth)
		|| (m_destroyAtMaxDepth && Mathf.Round(transform.position.y) >= m_maxDepth))
		{
			DestroyWhenFinished();
			return;
		}
		
		bool particlesActive = true;
		float scale = 1.0f;
		
		if(m_scaleBySpeed && shipInfo)
		{
			// Without a ShipInfo there is no speed to scale by; speeds that round to zero turn
			// emission off.
			scale = shipInfo.Speed/m_maxSpeed;
			particlesActive = Mathf.Round(shipInfo.Speed) > 0.0f;
		}
		
		if(m_scaleByTime)
		{
			if(m_scaleTimer <= 0)
			{
				particlesActive = false;
			}
			else
			{
				// With a max time of 10 and 4 s left, the scale is 0.4; once time runs out
				// emission stops, but the last scale stays.
				scale = m_scaleTimer/m_maxTime;
			}
		}
		
		if(m_disableAtMinDepth)
		{
			// Emission stops when the rounded height falls below m_minDepth; the next check stops
			// it when the height rises above m_maxDepth.
			particlesActive = particlesActive && ((int)Mathf.Round(transform.position.y) >= m_minDepth);
		}
		if(m_disableAtMaxDepth)
		{
			particlesActive = particlesActive && ((int)Mathf.Round(transform.position.y) <= m_maxDepth);
		}

		if (!GUIDebug.Instance.EmitParticles())
		{
			particlesActive = false;
		}
		
		if(particleSystem)
		{
			particleSystem.enableEmission = particlesActive;
			
			if(m_scaleEmissionRate)
			{
				particleSystem.emissionRate = m_baseEmissionRate * scale;
			}

			if(m_scaleSpeed)
			{
				particleSystem.startSpeed = m_baseSpeed * scale;
			}		
		
			if(m_scaleSize)
			{
				particleSystem.startSize = m_baseSize * scale;
			}
		}
	}
	
	/// <summary>
	/// Runs on every one-second check once a depth limit is passed. It stops emission on every
	/// system, and once none has live particles, it turns emission back on and hands the effect to
	/// FXManager.
	/// </summary>
	void DestroyWhenFinished()
	{
		bool allEmpty = true;
		
		foreach (ParticleSystem particle in m_particleSystems)
		{
			if (particle.enableEmission)
			{
				particle.enableEmission = false;
			}
			
			if (particle.particleCount > 0)
			{
				allEmpty = false;
			}
		}
		
		if (allEmpty)
		{
			foreach (ParticleSystem particle in m_particleSystems)
			{
				particle.enableEmission = true;
			}
			
			FXManager.Instance.RemoveFX(transform);
		}
	}
}
