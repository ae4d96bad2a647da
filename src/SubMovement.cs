using UnityEngine;

/// <summary>
/// The player's sub ("Sub" object): throttle, rudder and the depth target move it; it also raises
/// and lowers the periscope. Positions are world units, depth a negative y in metres.
/// </summary>
public class SubMovement : MonoBehaviour
{
	public enum Depths
	{
		Surface,
		Scope,
		Shallow,
		Deep,
		Maximum
	}

	/// <summary>
	/// Depth of each Depths value, indexed by it; Dive and Ascend step through them in order.
	/// </summary>
	public static int[] m_depthTargets = {0, -12, -50, -120, -200};

	public enum e_DiveState
	{
		Surfaced,
		Submerging,
		Submerged,
		Surfacing
	}

	public static e_DiveState m_diveState;
	public static float m_diveSpeed;		// metres per second of the dive or ascent under way
	public static float m_currentMaxSpeed;	// full-throttle speed as the sub is now (surfaced, submerged, damaged)
	public static float m_speedValue;		// m_speed as a fraction of m_currentMaxSpeed, negative astern
	public static bool m_touchControl = false;	// steering by touch; device rudder input clears it
	public static AudioSource m_periscopeSound;	// "PeriscopeSound" child; its clip lasts as long as the scope takes to move

	public int m_throttle;		// MinThrottle..MaxThrottle, 0 stops
	public float m_speed;
	public float m_rudder;		// -1 hard to port .. 1 hard to starboard, set through GUI2D.SetRudder
	public bool m_scopeUp;		// periscope ordered up
	public bool m_scopeSubmerged;	// periscope head below the water
	public bool m_submerged;

	public float m_maxSurfaceSpeed = 17.7f;	// knots, scaled by GameSettings.m_globalSpeedMultiplier like the ships
	public float m_maxSubmergedSpeed = 7.6f;
	public float m_acceleration = 0.5f;
	public float m_turnRate = 4f;			// degrees per second at full rudder and full speed
	public float m_normalDiveSpeed = 2f;
	public float m_crashDiveSpeed = 6f;
	public float m_scopeLength = 12.5f;		// how far the raised periscope reaches above the sub

	const int MinThrottle = -2;
	const int MaxThrottle = 4;
	const float SubmergedDepth = -2f;		// deeper than this the deck is under and the sub counts as submerged

	int m_depthTarget;		// index into m_depthTargets
	float m_scopeRaised;	// 0 lowered .. 1 fully raised
	bool m_scopeEnabled;	// CameraSelect.GetPeriscopeEnabled() as the HUD last showed it

	private static SubMovement instance;
	public static SubMovement Instance
	{
		get {
			if (instance == null){
				GameObject subObj = GameObject.Find("Sub");
				if (subObj){
					instance = subObj.GetComponent<SubMovement>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	public static Vector3 Position
	{
		get { return Instance.transform.position; }
	}

	public float positionx
	{
		get { return transform.position.x; }
	}

	public float positiony
	{
		get { return transform.position.y; }
		set {
			Vector3 pos = transform.position;
			pos.y = value;
			transform.position = pos;
		}
	}

	public float positionz
	{
		get { return transform.position.z; }
	}

	public float rotationy
	{
		get { return transform.eulerAngles.y; }
	}

	void Awake()
	{
		m_periscopeSound = transform.FindChild("PeriscopeSound").GetComponent<AudioSource>();

		// A submerged start puts the sub at periscope depth with the scope up.
		bool submerged = GameSettings.Instance.m_startSubmerged;
		m_depthTarget = (int)(submerged ? Depths.Scope : Depths.Surface);
		positiony = m_depthTargets[m_depthTarget];
		m_diveState = submerged ? e_DiveState.Submerged : e_DiveState.Surfaced;
		m_diveSpeed = m_normalDiveSpeed;
		m_scopeUp = submerged;
		m_scopeRaised = submerged ? 1f : 0f;
		UpdateSubmerged();
	}

	void Update()
	{
		// speed follows the throttle
		m_currentMaxSpeed = (m_submerged ? m_maxSubmergedSpeed : m_maxSurfaceSpeed) * GameSettings.m_globalSpeedMultiplier * 0.5f;
		if(SubDamage.Instance.GetDamageState(SubDamage.e_Location.engine) >= SubDamage.e_DamageState.D)
		{
			m_currentMaxSpeed *= 0.5f;
		}
		m_speed = Mathf.MoveTowards(m_speed, m_currentMaxSpeed * m_throttle / MaxThrottle, m_acceleration * Time.deltaTime);
		m_speedValue = m_speed / m_currentMaxSpeed;

		// The rudder turns the sub as water flows past it: more with speed, the other way astern.
		transform.Rotate(0f, m_turnRate * m_rudder * m_speedValue * Time.deltaTime, 0f);
		transform.position += transform.forward * m_speed * Time.deltaTime;

		// depth
		float target = m_depthTargets[m_depthTarget];
		float depth = Mathf.MoveTowards(positiony, target, m_diveSpeed * Time.deltaTime);
		positiony = depth;
		if(depth == target)
		{
			m_diveState = (m_depthTarget == (int)Depths.Surface) ? e_DiveState.Surfaced : e_DiveState.Submerged;
		}

		// The periscope takes its sound's length to go fully up or down.
		m_scopeRaised = Mathf.MoveTowards(m_scopeRaised, m_scopeUp ? 1f : 0f, Time.deltaTime / m_periscopeSound.clip.length);
		UpdateSubmerged();

		// The HUD's periscope button follows whether the scope can be used.
		bool scopeEnabled = CameraSelect.GetPeriscopeEnabled();
		if(scopeEnabled != m_scopeEnabled)
		{
			m_scopeEnabled = scopeEnabled;
			GUI2D.UpdateGUIVisibility();
		}

		// A first-person view the sub can no longer give (its camera under water, or the scope
		// head) falls back to the chart.
		if(CameraSelect.IsFirstPersonCamera()
		&& (CameraSelect.m_currentCamera.transform.position.y < 0f
		    || (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope && m_scopeSubmerged)))
		{
			CameraSelect.SelectCamera(CameraSelect.CameraType.Chart);
		}
	}

	/// <summary>
	/// Keeps m_submerged, m_scopeSubmerged and Perception.m_submerged.
	/// </summary>
	void UpdateSubmerged()
	{
		m_submerged = positiony < SubmergedDepth;
		m_scopeSubmerged = positiony + m_scopeRaised * m_scopeLength < 0f;
		Perception.m_submerged = m_submerged;
	}

	/// <summary>
	/// Steps the throttle, e.g. from half ahead to three quarters.
	/// </summary>
	public static void ThrottleOffset(int offset)
	{
		Instance.m_throttle = Mathf.Clamp(Instance.m_throttle + offset, MinThrottle, MaxThrottle);
	}

	/// <summary>
	/// Sets the throttle as a fraction of full: 1 all ahead full, 0 stop, -1 full astern.
	/// </summary>
	public static void SetThrottle(int throttle)
	{
		Instance.m_throttle = Mathf.Clamp(throttle * MaxThrottle, MinThrottle, MaxThrottle);
	}

	public static void Dive()
	{
		Instance.SetDepthTarget(Instance.m_depthTarget + 1, Instance.m_normalDiveSpeed);
	}

	public static void Ascend()
	{
		Instance.SetDepthTarget(Instance.m_depthTarget - 1, Instance.m_normalDiveSpeed);
	}

	/// <summary>
	/// Goes fast for deep water; a deeper target already set is kept.
	/// </summary>
	public static void CrashDive()
	{
		Instance.SetDepthTarget(Mathf.Max(Instance.m_depthTarget, (int)Depths.Deep), Instance.m_crashDiveSpeed);
	}

	public static void AscendToPeriscopeDepth()
	{
		Instance.SetDepthTarget((int)Depths.Scope, Instance.m_normalDiveSpeed);
	}

	void SetDepthTarget(int depthTarget, float diveSpeed)
	{
		m_depthTarget = Mathf.Clamp(depthTarget, 0, m_depthTargets.Length - 1);
		m_diveSpeed = diveSpeed;
		if(m_depthTargets[m_depthTarget] < positiony)
		{
			m_diveState = e_DiveState.Submerging;
		}
		else if(m_depthTargets[m_depthTarget] > positiony)
		{
			m_diveState = e_DiveState.Surfacing;
		}
	}

	/// <summary>
	/// Signed turn in degrees from the transform's heading to a compass heading, the shorter way
	/// round: positive to starboard (clockwise).
	/// </summary>
	public static float ComputeNewBearing(float heading, Transform t)
	{
		return Mathf.DeltaAngle(t.eulerAngles.y, heading);
	}
}
