using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class that handles all previous convoy ships
/// and sets things up before use.
/// 
/// Owns the m_convoyRoot, which is an invisible gameobject that represents the front center of the convoy
///
/// </summary>
public class Convoy : MonoBehaviour 
{
	private const int m_maxTransportCount = 9;
	private const float m_slowUpdateInterval = 1f; // update this often, no need to be all the time
	
	/// <summary>
	/// Lazily resolved from the "Startup" object; stays null if that object is absent, so static
	/// callers like RemoveShip and AddWaypoint throw a null reference there.
	/// </summary>
	static private Convoy instance;	
	static public Convoy Instance
	{
		get
		{
			if(instance == null)
			{				
				GameObject startup = GameObject.Find("Startup");
				if(startup)
				{
					instance = startup.GetComponent<Convoy>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Ships are removed as they sink, so an empty list means the convoy is gone; ShipSunk ends the
	/// mission on that.
	/// </summary>
	public List<ShipInfo> m_convoyShips; // holds all ships in the convoy besides myself
	public List<ConvoyDestroyer> m_convoyDestroyers; // all destroyers (also stored in list above)
	public float m_shipScale = 2f;
	public float m_speed = 20f;
	// computed at creation
	public float m_heading; // compass heading of convoy
	
	public Convoy.e_convoyState m_state = e_convoyState.cruise;
	
	/// <summary>
	/// Transport grid step: x is the column gap, y the row gap going backwards from the front.
	/// </summary>
	private Vector2 m_shipSpacing = new Vector2(600f, 1000f); // ship spacing highly dependent on timeScale
	private float m_minXTransportSpacing = 60f;
	private float m_minXEscortSpacing = 30f;
	private int m_PlacementSlop = 150;

	private GameObject m_convoyRoot; // transform that all ships inherit
	private List<bool> m_cornerEscorts;
	private Vector2 m_zigZagTimeRange;
	private float m_zigZagTimer;
	private ArrayList m_usedShipNames;
	private int m_zigZagTurnAmount = 45;
	/// <summary>
	/// Starts at the full interval, so the first slow update runs after one second rather than on
	/// the first frame.
	/// </summary>
	private float m_lastSlowUpdate = m_slowUpdateInterval;
	public float m_encounterTime = 0f; // time elapsed since convoy was encountered, for removing from from pool
	
    private List<Vector3> m_wayPoints;
    private int m_wayPointIndex = 0;
    private Vector3 m_position;

	static private bool m_debugForceMaxConvoySize = false;

	public class ConvoyClass
	{
		public Vector3 position;
		public int heading;
		public List<int> ShipTypes;
		public List<Vector3> shipPositions;
	}

	public enum e_convoyState
	{
		cruise,
		flee
	}
	
	public void OnApplicationQuit()
	{		
		instance = null;
	}	
	
	void Awake()
	{
		Init();
	}
	
	/// <summary>
	/// Destroys every ship object, then Init replaces all lists, so existing references to the old
	/// lists no longer track the convoy.
	/// </summary>
	public static void Destroy()
	{
		if(Instance.m_convoyShips != null)
		{
			foreach(ShipInfo ship in instance.m_convoyShips)
			{
				FXManager.Instance.SafeDestroy(ship.transform);		
			}
			Instance.Init();
		}
	}

	void Init()
	{
		m_usedShipNames = new ArrayList();
		
		m_convoyShips = new List<ShipInfo>();
		m_convoyDestroyers = new List<ConvoyDestroyer>();
		m_cornerEscorts = new List<bool>();
		m_wayPoints = new List<Vector3>();

		// One flag per corner.
		for (int i = 0; i < 4; i++)
		{
			m_cornerEscorts.Add(false);
		}
		
		// zigzag setup
		m_zigZagTimeRange = new Vector2(1.5f, 2f);
	}
	
	void Start()
	{
		GameSettings.ApplyDifficulty();
		DepthCharge.s_lastNoiseTime = 0f;

		if(GetExistingConvoy() == false)
		{
			CreateNewConvoy();
		}
		
		PurgeShipsByDifficulty();
		
		// set convoy speed
		SetSpeed();
		
		GetWaypointsFromScene();
		SetNextZigZagTime();
	}
	
	/// <summary>
	/// Runs after the convoy is built or found, so ships above the current difficulty are dropped
	/// from both the lists and the scene before speed is set.
	/// </summary>
	void PurgeShipsByDifficulty()
	{
		List<ShipInfo> forPurge = new List<ShipInfo>();
		
		foreach(ShipInfo ship in m_convoyShips)
		{
			if(ship.m_minDifficulty > GameSettings.Difficulty)
			{
				forPurge.Add(ship);
			}
		}
		
		foreach(ShipInfo deleteThis in forPurge)
		{
			RemoveShip(deleteThis);
			Destroy(deleteThis.gameObject);
		}
	}
	
	/// <summary>
	/// A scene-placed root named "Convoy" takes precedence over random generation; its rotation
	/// supplies the heading and its children become the ships.
	/// </summary>
	bool GetExistingConvoy()
	{
		// check to see if convoy is already placed in scene
		if(GameObject.Find("Convoy") != null)
		{
			// get transform
			m_convoyRoot = GameObject.Find("Convoy");
			// make sure we know what direction they are going
			m_heading = m_convoyRoot.transform.eulerAngles.y;
			
			// get ship list
			ShipInfo[] ships = m_convoyRoot.GetComponentsInChildren<ShipInfo>();
			foreach(ShipInfo ship in ships)
			{
				// if found, add touch screen listener
				ship.AddTouchCollision();

				// add to list
				ship.m_convoy = this;
				m_convoyShips.Add(ship);

				if(ship.Role == ShipInfo.RoleType.Escort)
				{
					ConvoyDestroyer d = ship.gameObject.GetComponent<ConvoyDestroyer>();
					if(d)
					{
						m_convoyDestroyers.Add(d);
						// Escorts placed by hand start idle.
						d.m_state =  ConvoyDestroyer.e_destroyerState.idle;
					}
				}
			}

			return true;
		}
		
		return false;
	}
	
	void CreateNewConvoy()
	{
		Vector2 shipCounts = Vector2.zero;

		if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.Patrol)
		{
			shipCounts = Patrol.m_convoyShipCounts;			
		}
		else if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.Tutorial)
		{
			shipCounts = Vector2.zero;
		}
		else
		{
			shipCounts = GetShipCounts();
		}

		// Zero ships in both roles means no convoy; the Tutorial path always lands here, so no
		// root object is created and m_convoyRoot stays null.
		if(shipCounts.x > 0f || shipCounts.y > 0f)
		{
			Create(shipCounts);
			
			GameStats.AddConvoy();		
			foreach(ShipInfo ship in m_convoyShips)
			{		
				GameStats.AddShipEncountered(ship);		
			}
		}
	}
	
	
	
	/// <summary>
	/// Returns null when the database has no prefab for this role and level; callers that read the
	/// result must handle that.
	/// </summary>
	private ShipInfo AddShip(ShipInfo.RoleType Role, int Level, Vector2 position)
	{
		GameObject go = ShipDatabase.Instance.Get(Role, Level);
		Vector3 pos = new Vector3(position.x, 0f, position.y);
		
		if(go)
		{
			GameObject newShip = Instantiate(go, pos, Quaternion.identity) as GameObject;
			newShip.transform.localScale = new Vector3(m_shipScale, m_shipScale, m_shipScale);
			
			// add ShipInfo script and tell it where I am
			ShipInfo shipInfo = newShip.GetComponent<ShipInfo>();
			shipInfo.m_convoy = this;			

			// get name								
			shipInfo.Name = shipInfo.GetRandomName(m_usedShipNames);
			shipInfo.Role = Role;
			// Recorded after use, so later ships in the same convoy draw from the names still
			// free.
			m_usedShipNames.Add(shipInfo.Name);
						
			// add touch screen listener
			shipInfo.AddTouchCollision();
			shipInfo.AddSound();
			
			// parent to convoy			
			newShip.transform.parent = m_convoyRoot.transform;
			
			// add to list
			m_convoyShips.Add(shipInfo);
			
			if(Role == ShipInfo.RoleType.Escort)
			{
				m_convoyDestroyers.Add(newShip.GetComponent<ConvoyDestroyer>());
			}
			
			return shipInfo;
		}
		
		return null;
	}
	
	public ShipInfo AddShip(ShipInfo.RoleType Role, Vector2 position, int whaleChance)
	{
		return AddShip(Role, position, whaleChance, ShipDatabase.m_maxLevel);
	}
	
	public ShipInfo AddShip(ShipInfo.RoleType Role, Vector2 position, int whaleChance, int maxLevel)
	{
		int level = 0;

		if(Role == ShipInfo.RoleType.Transport) // transport level ignores difficulty, picked at random
		{
			if(maxLevel > 0)
			{
				// Two independent draws from 1..5 match with probability 5/25 = 20%.
				if(Random.Range(1,6) == Random.Range(1,6)) // 20% chance
				{
					level = 1;
				}
				
				if(whaleChance > 0) // only if whaleChance is > 0
				{
					if(maxLevel > 1) // only if whale is enabled
					{
						// Random.Range with ints excludes the upper bound, so two draws from
						// 1..whaleChance-1 match with probability 1/(whaleChance-1); whaleChance
						// 12 gives 1 in 11, 6 gives 1 in 5, and 1 always matches.
						if(Random.Range(1,whaleChance) == Random.Range(1,whaleChance))
						{
							level = 2;
						}
					}
				}
			}
		}
		else // escorts level based on difficulty
		{
			if(GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
			{
				level = 0;
			}
			else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Medium)
			{
				// Upper bound is exclusive, so escorts never reach maxLevel itself.
				level = Random.Range(0, maxLevel);
			}
		}
	
		return AddShip(Role, level, position);
	}

    public static Vector2 GetShipCounts()
	{
		int minTransports = 0; // add 1 to Rand.Max to round as intended
		// 9 / 1.5 = 6, so the default draw is 0 to 6 transports.
		int maxTransports = Mathf.RoundToInt(m_maxTransportCount / 1.5f);
		if(GameSettings.PatrolMode() && Patrol.Instance.m_convoySpotted) // scripted convoy
		{
			minTransports = 5;
			maxTransports = m_maxTransportCount;
		}
		else if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.Tutorial) // tutorial forced count
		{
			minTransports = 3;
			maxTransports = 8;
		}
		if(m_debugForceMaxConvoySize)
		{
			minTransports = m_maxTransportCount;
			maxTransports = m_maxTransportCount;
		}
		
		return GetShipCounts(minTransports, maxTransports);
	}

    /// <summary>
    /// Returns (transports, escorts) packed as a Vector2. Example with difficulty 1 and 4
    /// transports: minEscorts 4/2+1 = 3, maxEscorts 4+1 = 5, so 3 or 4 escorts, since the int upper
    /// bound is exclusive.
    /// </summary>
    public static Vector2 GetShipCounts(int minTransports, int maxTransports)
	{
		int transportCount = Random.Range(minTransports, maxTransports+1);
		int minEscorts = transportCount / 2; // min
		minEscorts += Mathf.Clamp((int)GameSettings.Difficulty, 0, 2);
		int maxEscorts = transportCount+Mathf.Clamp((int)GameSettings.Difficulty, 0, 2); // max
		if(GameSettings.PatrolMode())
		{
			if(GameSettings.Difficulty < GameSettings.e_Difficulty.Hard)
			{
				if(transportCount < 3)
				{
					// On low patrol difficulties, small convoys are reduced to a single transport.
					transportCount = 1;
				}
				if(Patrol.Instance.m_encounterCount <= 4)
				{
                    minEscorts = Mathf.Clamp((int)GameSettings.Difficulty, 0, 2);
                    maxEscorts = Mathf.Clamp((int)GameSettings.Difficulty, 0, 2) + Patrol.Instance.m_encounterCount;
				}
			}
		}
        // If minEscorts equals maxEscorts, Random.Range returns that value, so early patrol
        // encounters at difficulty 0 get no escorts.
        int escortCount = Random.Range(minEscorts, maxEscorts);
		// Guarantees at least one ship so the convoy is never empty.
		if((transportCount == 0) && (escortCount == 0))
		{
			transportCount = 1;
		}
		
		return new Vector2(transportCount, escortCount);
	}

    public void Create(Vector3 startPosition, float startHeading, Vector2 shipCounts)
	{
		Create(startPosition, startHeading, shipCounts, ShipDatabase.m_maxLevel);
	}
	
	public void Create(Vector3 startPosition, float startHeading, Vector2 shipCounts, int maxLevel)
	{
		m_speed = 20f;
		
        m_heading = startHeading;
		// Normalises a single wrap only; a heading beyond one extra turn either way stays out of
		// 0..360.
		if(m_heading < 0f)
		{
			m_heading += 360f;
		}
		else if(m_heading >= 360f)
		{
			m_heading -= 360f;
		}

		m_convoyRoot = new GameObject("Convoy");

		int drawnTransports = (int)shipCounts.x;
		int drawnEscorts = (int)shipCounts.y;

		// Square grid big enough to hold every transport: 5 transports gives ceil(sqrt 5) = 3, so
		// a 3x3 grid with 9 slots, of which the first 5 are used.
		int transportsPerRow = (int)Mathf.Ceil(Mathf.Sqrt(drawnTransports)); // how many ships will be in 1 row?

		Vector2 min; // determine exact size convoy based on ship count
		Vector2 max;
		// Bounds start at the origin, which is always the first grid slot, so min stays at or
		// below 0 and max at or above 0.
		min = new Vector2();
		max = new Vector2();

		List<Vector2> transportPositions = new List<Vector2>();
		for(int col = 1; col <= transportsPerRow; col++)
		{
			for(int row = 1; row <= transportsPerRow; row++)
			{
				Vector2 pos = new Vector2(m_shipSpacing.x * (col-1), -m_shipSpacing.y * (row-1));
				// Compared against transports already placed, so columns get jittered apart by at
				// least m_minXTransportSpacing where 20 tries allow.
				pos.x = GetEmptyXPos(pos, transportPositions, m_minXTransportSpacing);
				pos.y += Random.Range(-m_PlacementSlop, m_PlacementSlop);
				transportPositions.Add(pos);
			}
		}

		int highLevelTransportCount = 0;

		for(int i = 0; i < drawnTransports; i++)
		{
			Vector2 pos = transportPositions[i];			 
			ShipInfo shipInfo; // point to generated convoy ship
			int whaleChance = 12;
			if(maxLevel > 1)
			{
				if(GameSettings.PatrolMode() && Patrol.Instance.m_convoySpotted)
				{
					whaleChance /= 2; // doesn't happen as often in scripted convoys
				}
				if(highLevelTransportCount >= 2)
				{
					whaleChance = 0; // prohibit 2 or more
				}
			}
			else
			{
				whaleChance = 0;
			}
			shipInfo = AddShip(ShipInfo.RoleType.Transport, pos, whaleChance, maxLevel);
			// Throws if AddShip returns null for a missing prefab.
			if(shipInfo.Level >= 2)
			{
				highLevelTransportCount++;
			}
						
			// set bounds
			if(pos.x < min.x)
			{
				min.x = pos.x; // min x
			}
			if(pos.x > max.x)
			{
				max.x = pos.x; // max x
			}
			
			if(pos.y < min.y)
			{
				min.y = pos.y; // min z
			}
			if(pos.y > max.y)
			{
				max.y = pos.y; // max z
			}
		}
		if(highLevelTransportCount > 0)
		{
			// add escorts for high level transports
			if(GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
			{
				drawnEscorts += 1;
			}
			else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Hard)
			{
				drawnEscorts += highLevelTransportCount;
			}
		}

        List<Vector2> escortPositions = new List<Vector2>();
		int escortDistance = 400; // ship spacing x (600) divided by 1.5;		
		// Escort column length is the z extent of the transports; a short convoy gives zero or
		// negative maxColumns, and then only the four corners plus the drawnEscorts overflow are
		// used.
		float escortColumnWidth = max.y-min.y;
		int maxColumns = Mathf.FloorToInt(escortColumnWidth/escortDistance);
		maxColumns -= 1; // make sure columns are smaller than transports
		int maxColumnCount = maxColumns*2; // left, right for 1 to maxColumns num

		if(drawnEscorts > maxColumnCount)
		{
			// The side slots and the 4 corner inserts together make at least drawnEscorts entries, so
			// escortPositions always has enough for the loop below.
			maxColumnCount = drawnEscorts; // handle > 4 destroyers so that we don't index out of range
		}

		float slotZ = max.y; // start at top of intended position
		float columnXRight = max.x+escortDistance; // empty right-most column
		float columnXLeft = min.x-escortDistance; // empty left-most column
		
		// side slots, right and left; the 4 corners are inserted below
		for(int i = 5; i <= maxColumnCount; i++)
		{
			escortPositions.Add(new Vector2(columnXRight, slotZ)); // right
			escortPositions.Add(new Vector2(columnXLeft, slotZ)); // left
			
			slotZ -= escortDistance; // keep re-using x to collect random z positions
			if(slotZ <= min.y) // if we run out of space	
			{
				slotZ = max.y; // start again at the top				
				columnXRight += escortDistance; // add two more columns (empty left and right)
				columnXLeft -= escortDistance; // add two more columns (empty left and right)
			}
		}

		// first 4 are at corners
		escortPositions.Shuffle();
		escortPositions.Insert(0, new Vector2(max.x+escortDistance, max.y+escortDistance));
		escortPositions.Insert(0, new Vector2(min.x-escortDistance, min.y-escortDistance));
		escortPositions.Insert(0, new Vector2(max.x+escortDistance, min.y-escortDistance));
		escortPositions.Insert(0, new Vector2(min.x-escortDistance, max.y+escortDistance));

		for(int i = 0; i < drawnEscorts; i++)
		{
			Vector2 pos = escortPositions[i];
			// The candidate list includes this slot itself, so x is always moved by at least
			// m_minXEscortSpacing unless all 20 tries fail.
			pos.x = GetEmptyXPos(pos, escortPositions, m_minXEscortSpacing);
			AddShip(ShipInfo.RoleType.Escort, pos, 0, maxLevel);
		}
		
		// Ships were placed in local offsets before the root was moved and rotated, so the whole
		// formation turns onto the heading as one.
		m_convoyRoot.transform.position = startPosition;
		
		m_convoyRoot.transform.Rotate(0f, m_heading, 0f);
		
		foreach(ShipInfo ship in m_convoyShips)
		{
			ship.Speed = m_speed;
		}
		
		string output = "Created Convoy at " + m_convoyRoot.transform.position + ", heading " + m_heading + ", speed " + m_speed + "\n";
		foreach(ShipInfo ship in m_convoyShips)
		{
			output += "\t" + ship.Type + " " + ship.Name + "\n";
		}
		Debug.Log(output);		 
	}

	/// <summary>
	/// Up to 20 random jitters within ±m_PlacementSlop are tried; if every one lies within
	/// minXSpacing of an existing x, the unjittered x is returned.
	/// </summary>
	float GetEmptyXPos(Vector2 pos, List<Vector2> positions, float minXSpacing)
	{
		int tries = 20;

		for(int i = 0; i < tries; i++)
		{
			float xPos = pos.x + Random.Range(-m_PlacementSlop, m_PlacementSlop); // compute apprant position

			bool hit = false;
			foreach(Vector2 point in positions) // check against existing x positions
			{
				if(xPos > point.x-minXSpacing && xPos < point.x+minXSpacing)
				{
					hit = true;
					break;
				}
			}
			
			if(!hit) // look for empty spot
			{
				return xPos; // new position works
			}
		}
		
		Debug.Log("Giving up, reusing exising xpos.");

		return pos.x; // can't find new position after max tries, go with default position
	}

	/// <summary>
	/// Places the convoy 1200..2500 units from the origin on each axis, with random sign, and heads
	/// it toward the origin with a random offset. A wider offset makes the convoy more likely to
	/// pass by the player.
	/// </summary>
	public void Create(Vector2 shipCounts)
	{
		int randMin = 1200;
		int randMax = 2500;
		if(GameSettings.PatrolMode())
		{
			if(GameSettings.Difficulty < GameSettings.e_Difficulty.Hard)
			{
				if(Patrol.Instance.m_encounterCount <= 2)
				{
					randMax = 1500;
				}
			}
		}
		if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Sim )
		{
			randMin = 2100;
			randMax = 2500;
		}
		
		int randX = Random.Range(randMin, randMax);
		int randZ = Random.Range(randMin, randMax);
		// Values 6 through 9 out of 1..9 exceed 5, so the sign flips with a chance of 4 in 9, not
		// one half.
		if(Random.Range(1, 10) > 5)
		{
			randX *= -1;
		}
		if(Random.Range(1, 10) > 5)
		{
			randZ *= -1;
		}
		
		Vector3 shipPosition = new Vector3(randX, 0, randZ);
		
		// compute heading from the start point toward the origin
		float heading = Quaternion.LookRotation(Vector3.zero - shipPosition).eulerAngles.y;
		if(heading > 360f)
		{
			heading = heading - 360f;
		}
		
		int maxOffset = 60;
		
		if(GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
		{
			maxOffset = 90;
		}
		else if(GameSettings.Difficulty == GameSettings.e_Difficulty.Hard)
		{
			maxOffset = 120;
		}
		else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Sim )
		{
			maxOffset = 180;
		}
		
		// Random missions override the difficulty-based offset.
		if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.RandomMission)
		{
			maxOffset = 90;
		}
		
		int offset = Random.Range(0, maxOffset);
		if(Random.Range(0f, 1f) > 0.5)
		{
			offset *= -1;
		}
		
		// get heading from start point with random offset
		heading += offset;
		
		Create(shipPosition, heading, shipCounts);
	}

	public float GetSpeed()
    {
        return m_speed;
    }

    public void SetSpeed()
    {
        SetSpeed(24f);
    }
	
	/// <summary>
	/// Convoy speed is capped by the slowest undamaged ship. If every transport is damaged, it
	/// becomes the fastest damaged transport's maxSpeed so the convoy does not crawl; escorts are
	/// then told to resync.
	/// </summary>
	public void SetSpeed(float speed)
	{
		m_speed = speed;

		// we have a problem with a convoy speed below transport speeds
		// compute:
		// 		fastest ship, slowest ship
		//		average health of ship type, total ship count per type
		// 		if average health is 1 for transport, we can use speed, otherwise use fastest speed
		int numTransports = 0;
		int numTransportsHurt = 0;
		float hurtMaxSpeed = 0f;
		foreach(ShipInfo ship in m_convoyShips)
		{							
			// Exact float equality; any damage at all moves a ship into the damaged branch.
			if(ship.Health / ship.maxHealth == 1f)
			{
				if(ship.Role == ShipInfo.RoleType.Transport)
				{
					numTransports++;
				}
				if(ship.maxSpeed < m_speed)
				{
					m_speed = ship.maxSpeed;
				}
			}
			else
			{
				if(ship.Role == ShipInfo.RoleType.Transport)
				{
					numTransportsHurt++;
					if(ship.maxSpeed > hurtMaxSpeed)
					{
						hurtMaxSpeed = ship.maxSpeed;
					}
				}
			}
		}
		if(numTransports == 0 && numTransportsHurt > 0) // all transports hurt
		{
			m_speed = hurtMaxSpeed;
		}
		
		foreach(ConvoyDestroyer des in m_convoyDestroyers)
		{			
			des.SetEscortSpeed();
		}
	}
	void SetNextZigZagTime()
	{
		float timeDelay = Random.Range(m_zigZagTimeRange.x, m_zigZagTimeRange.y);
		// Range is in minutes and is converted to slow-update ticks, since SlowUpdate decrements
		// once per one-second tick. Example: 1.75 gives 105 ticks.
		m_zigZagTimer = timeDelay * 60f;
	}
	
	Vector3 GetConvoyPosition()
	{ 
		Vector3 pos = new Vector3();
		int count = 0;
		
		// average of moving ships
		foreach(ShipInfo ship in m_convoyShips)
		{
			// ignore sinking vessles
			if(ship.Speed < 1f) // ship.Speed is overridden to zero if sinking
			{
				continue;
			}

			if(ship.Health <= 0f)
			{
				continue;
			}
			
			pos += ship.transform.position;
			count++;
		}
		
		// With a single ship the sum is already its position. With none it stays at the origin.
		if(count > 1)
		{
			pos /= count;
		}
		
		pos.y = 0f;
		return pos;
	}

	void Update () 
	{
		m_encounterTime +=  Time.deltaTime;
		SlowUpdate();
	}
	
	/// <summary>
	/// Work runs once per m_slowUpdateInterval of game time; the countdown carries over between
	/// frames.
	/// </summary>
	void SlowUpdate()
	{
		m_lastSlowUpdate -= Time.deltaTime;
		if(m_lastSlowUpdate > 0f)
		{
			return;
		}
		m_lastSlowUpdate = m_slowUpdateInterval;
		
		m_position = GetConvoyPosition();
		if(DestroyersAreEngaged())
		{
			// stop hunting the sub and return to convoy.
			float time = ComputeUnitTimeToDisengage();
			// Only recalled once no destroyer has any disengage time left.
			if( time < float.Epsilon )
			{
				StopHunting();
			}
		}

        // Waypoints take precedence over zig-zag; the index wraps, so the route loops, and the
        // next waypoint is taken within 100 units.
        if(m_wayPoints.Count > 0)
        {
            if(m_wayPointIndex < 0)
                m_wayPointIndex = 0;

            if(m_wayPointIndex >= m_wayPoints.Count)
                m_wayPointIndex = 0;

            Vector3 pos = m_wayPoints[m_wayPointIndex];
            SetDestination(pos);

            if(Vector3.Distance(m_position, pos) < 100)
                m_wayPointIndex++;
        }
		else if(GameSettings.Instance.m_convoyZigZag)
		{
			m_zigZagTimer--;
			if(m_zigZagTimer <= 0f)
			{				
				SetHeading(m_heading+m_zigZagTurnAmount);
				// Alternating sign turns left then right, so the base course holds over each pair
				// of legs.
				m_zigZagTurnAmount *= -1;
				SetNextZigZagTime();
			}
		}
	}

    public static void AddWaypoint(Vector3 waypoint)
    {
        if(Instance.m_wayPoints == null)
        {
            Instance.m_wayPoints = new List<Vector3>();
        }
        Instance.m_wayPoints.Add(waypoint);
    }
	
	static private int NameCompare(Transform a, Transform b)
	{ 
		System.Collections.CaseInsensitiveComparer caseInsensitiveComparer = new System.Collections.CaseInsensitiveComparer();
		return caseInsensitiveComparer.Compare(a.name, b.name); 
	} 

    public static void GetWaypointsFromScene(string rootName)
    {
        Instance.m_wayPoints.Clear();
        GameObject root = GameObject.Find(rootName);
        if(root)
        {
			List<Transform> children = new List<Transform>();
			foreach(Transform child in root.transform)
			{
				children.Add(child);
			}
			// Sorted case-insensitively by name, so waypoint order follows child names rather than
			// hierarchy order.
			children.Sort(NameCompare);
			
            foreach(Transform child in children)
            {                
                AddWaypoint(child.position);
            }
        }
    }

	public static void GetWaypointsFromScene()
	{
		GetWaypointsFromScene("Waypoints");
	}
	
	public void SetHeading(float newHeading)
	{
		m_heading = newHeading;
		if(m_heading < 0f)
		{
			m_heading += 360f;
		}
		else if(m_heading >= 360f)
		{
			m_heading -= 360f;
		}
	}
	
	public void SetDestination(Vector3 targetPos)
	{
		SetHeading(GetHeadingToTarget(targetPos));
	}
	
	private float GetHeadingToTarget(Vector3 to)
	{
		return GetHeadingToTarget(m_position, to);
	}
	
	private float GetHeadingToTarget(Vector3 from, Vector3 to)
    {
		Vector3 direction = to - from;
		
		// Atan2(x, z) gives a compass-style heading, 0 along +z and 90 along +x, in -180..180;
		// SetHeading brings negatives into range.
		float heading = Mathf.Rad2Deg * Mathf.Atan2(direction.normalized.x, direction.normalized.z);
		return heading;
    }
	
	public int GetHeading()
	{
		return (int)m_heading;
	}
	
	public void Shuffle(ArrayList obj)
    {
        for(int i = 0; i < obj.Count; ++i)
        {
            var tmp = obj[i];
            int idx = Random.Range(0, obj.Count);
            obj[i] = obj[idx];
            obj[idx] = tmp;
        }
    }

	public void ConvoyDamaged(ShipInfo damagedShip)
	{
		foreach(ShipInfo ship in m_convoyShips)
		{
			if(ship.Role == ShipInfo.RoleType.Escort)
			{
				ConvoyDestroyer convoyDestroyer = ship.GetComponent<ConvoyDestroyer>();
				// Every escort must carry ConvoyDestroyer; otherwise this throws.
				convoyDestroyer.SubSighted(damagedShip.GetSubSighting());
			}
			else
			{
				ConvoyArmedShip convoyArmedShip = ship.GetComponent<ConvoyArmedShip>();
				if(convoyArmedShip)
				{
					convoyArmedShip.SubSighted(damagedShip.GetSubSighting());
				}
			}
		}
		SetSpeed();
	}
	
	public void AlertNearbyShips(Vector3 position, float range)
	{
		float rangeSqrd = range * range;
		
		foreach(ShipInfo convoyShip in m_convoyShips)
		{
			if((convoyShip.transform.position - position).sqrMagnitude <= rangeSqrd)
			{
				convoyShip.SetSubSighting(SubMovement.Position);
				AlertEscorts(convoyShip.GetSubSighting());
			}
		}
	}
	
	public void AlertEscorts(Vector3 position)
	{
		foreach(ShipInfo ship in m_convoyShips)
		{
			if(ship.Role == ShipInfo.RoleType.Escort)
			{
				ConvoyDestroyer convoyDestroyer = ship.GetComponent<ConvoyDestroyer>();
				convoyDestroyer.SubSighted(position);
			}
		}
	}
	
	public IEnumerator ConvoySunk(int delayTime)
	{
		yield return new WaitForSeconds(delayTime); // wait
		
		StartCoroutine(GameSettings.Instance.GameOver(GameSettings.e_MissionEndState.ConvoyDestroyed));
	}

	public static void RemoveShip(ShipInfo ship)
	{
		Instance.m_convoyShips.Remove(ship);
		
		if(ship.Role == ShipInfo.RoleType.Escort)
		{
			Instance.m_convoyDestroyers.Remove(ship.gameObject.GetComponent<ConvoyDestroyer>());
		}
	}
	
	public void ShipSunk(ShipInfo sunkenShip)
	{
		RemoveShip(sunkenShip);
		SetSpeed();
		
		if(GameSettings.PatrolMode())
		{
			GameStats.AddShipSunk(sunkenShip);
		}
		
		if((m_convoyShips.Count == 0 ) && GameSettings.Instance.m_gameType != GameSettings.e_GameType.Tutorial)
		{
			// The mission ends 25 seconds after the last ship is removed; tutorials never end this
			// way.
			StartCoroutine(ConvoySunk(25));
		}
	}
	
	public ShipInfo FindNearestShip(Vector3 position)
	{
		return FindNearestShip(position, ShipInfo.RoleType.None);
	}
	
	public ShipInfo FindNearestShip(Vector3 position, ShipInfo.RoleType role)
	{
		ShipInfo closestShip = null;
		float closestDist = 0f;
		
		foreach(ShipInfo ship in m_convoyShips)
		{
			if(role != ShipInfo.RoleType.None && ship.Role != role)
			{
				continue;
			}
			
			Vector3 dist = ship.transform.position - position;
			if(closestShip == null || dist.magnitude < closestDist)
			{
				closestShip = ship;
				closestDist = dist.magnitude;
			}
		}
		
		return closestShip;
	}
	
	public bool DestroyersAreEngaged()
	{	
		foreach(ConvoyDestroyer cd in m_convoyDestroyers)
		{
			if(cd.IsEngaged())
			{
				return true;
			}
		}
		return false;
	}
	
	public void StopHunting()
	{
		foreach(ConvoyDestroyer cd in m_convoyDestroyers)
		{
			if(cd.CanRejoinConvoy())
			{
				cd.SetState( ConvoyDestroyer.e_destroyerState.rejoinConvoy );
			}
		}
	}
	
	public float ComputeUnitTimeToDisengage()
	{
		float time = 0f;
		foreach(ConvoyDestroyer cd in m_convoyDestroyers)
		{
			float track = cd.UnitTimeToDisengage();
			if( track > time )
			{
				time = track;
			}
		}
		return time;
	}
}
