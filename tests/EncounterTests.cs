using System.Linq;
using UnityEngine;
using Xunit;
using Difficulty = GameSettings.e_Difficulty;
using State = ConvoyDestroyer.e_destroyerState;

/// <summary>
/// The core of an encounter: the convoy, its cargo ships, armed ships and escorts. "ChallengeNN" levels
/// place a convoy heading south toward the sub at the origin ("Challenge01": Freighter, 9 kn, at x 300 and
/// Tanker, 8 kn, at x 0, both at z 2500; Corvette at x -300, 600 astern); "RandomMission" builds one at random.
/// </summary>
public class EncounterTests : World
{
	/// <summary>The level built, at that difficulty, then its first frame.</summary>
	void Play(string level, Difficulty difficulty = Difficulty.Medium, System.Action before = null)
	{
		Levels.StartAt(level, DataPath, ServerUrl);
		GameSettings.Difficulty = difficulty;
		before?.Invoke();
		Host.Step();
	}

	static ShipInfo Ship(string type)
	{
		return Convoy.Instance.m_convoyShips.First(s => s.Type == type);
	}

	static Transform Sub
	{
		get { return SubMovement.Instance.transform; }
	}

	/// <summary>Holds an axis's key for a while, then lets go.</summary>
	static void Hold(string axis, float seconds)
	{
		Host.SetAxis(axis, 1f);
		Host.Run(seconds);
		Host.SetAxis(axis, 0f);
		Host.Step();
	}

	// ---- a convoy, its cargo ships, armed ships and escorts ----

	[Fact]
	public void PatrolEncounter_BuildsReportedConvoy_EscortsOutsideTransportGrid_CountedInStats()
	{
		Start("Patrol");
		Patrol.m_convoyShipCounts = new Vector2(4, 3);
		Random.seed = 7;
		Host.LoadLevel("RandomMission");
		Host.Step();

		var ships = Convoy.Instance.m_convoyShips;
		var transports = ships.Where(s => s.Role == ShipInfo.RoleType.Transport).ToList();
		var escorts = ships.Where(s => s.Role == ShipInfo.RoleType.Escort).ToList();
		Assert.Equal(4, transports.Count);
		Assert.InRange(escorts.Count, 3, 4);	// one more for a large transport at Medium
		Assert.Equal(escorts.Count, Convoy.Instance.m_convoyDestroyers.Count);
		float minX = transports.Min(s => s.transform.localPosition.x), maxX = transports.Max(s => s.transform.localPosition.x);
		Assert.All(escorts, e => Assert.True(e.transform.localPosition.x < minX || e.transform.localPosition.x > maxX));
		Assert.Equal(ships.Count, ships.Select(s => s.Name).Distinct().Count());
		Assert.All(ships, s => Assert.Equal("Convoy", s.transform.parent.name));
		Assert.Equal(1, GameStats.Instance.convoyCount);
		Assert.Equal(ships.Count, GameStats.currentConvoy.shipTypesEncountered.Sum());
	}

	[Fact]
	public void CargoShips_TurnOntoConvoyHeading_AndAccelerateToConvoySpeed()
	{
		Play("Challenge01");
		ShipInfo freighter = Ship("Freighter"), tanker = Ship("Tanker");
		Assert.Equal(8f, freighter.Speed);	// held to the tanker's pace
		Convoy.Instance.SetHeading(200f);
		tanker.ApplyDamage(10f);			// the convoy no longer waits for it
		Host.Run(1f);
		Assert.InRange(freighter.Speed, 8.4f, 8.6f);
		Assert.InRange(freighter.transform.eulerAngles.y, 180.9f, 181.1f);
		Host.Run(25f);
		Assert.Equal(9f, freighter.Speed);
		Assert.Equal(8f, tanker.Speed);
		Assert.InRange(freighter.transform.eulerAngles.y, 199.9f, 200.1f);
	}

	[Fact]
	public void ArmedShip_LeadsAndHomesInOnSurfacedSub()
	{
		Play("Challenge01");
		Sub.eulerAngles = new Vector3(0, 90, 0);
		Hold("Depth", 0.1f);				// up: surface
		Hold("Throttle", 1f);				// long press: full ahead
		Host.Run(40f);						// surfaced, full ahead, out of range
		ShipInfo sub = ShipInfo.Get(Sub);
		Assert.Equal(sub.maxHealth, sub.Health);
		Sub.position = Ship("Tanker").transform.position + new Vector3(-300, 0, -900);	// crossing its bow
		Random.seed = 1;
		Host.Run(37f);
		Assert.True(sub.Health <= 40f);		// six hits or more, 10 each: led, and closing in after the first shells
	}

	[Theory]
	[InlineData(Difficulty.Medium, true)]
	[InlineData(Difficulty.Sim, false)]		// no warning, sonar unseen
	public void Escort_SpotsPeriscope_WarnsAndHuntsWithSonar(Difficulty difficulty, bool shown)
	{
		Play("Challenge01", difficulty);
		Sub.position = new Vector3(-400, -12, 2600);	// periscope up, 510 off the escort
		ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
		Host.Run(5f);
		Assert.Equal(State.idle, escort.m_state);
		Host.Run(4f);
		Assert.Equal(State.hunting, escort.m_state);
		Assert.Equal(shown, Host.Log.Any(l => l.StartsWith("Warning: Periscope seen!")));
		Assert.Equal(shown, GUIInfoBox.IsOpen);
		PingRing ring = Object.FindObjectOfType<PingRing>();
		PingRingReply reply = Object.FindObjectOfType<PingRingReply>();
		Assert.Equal(shown, ring != null && Vector3.Distance(ring.transform.position, escort.transform.position) < 20f);
		Assert.Equal(shown, reply != null && Vector3.Distance(reply.transform.position, Sub.position) < 1f);
		PeriscopeDetection lookout = new GameObject("Lookout").AddComponent<PeriscopeDetection>();	// on no ship
		lookout.m_detectPeriscopeMaxDist = 1200f;
		lookout.m_detectPeriscopeTimeAtMax = 20f;
		lookout.transform.position = Sub.position + new Vector3(100, 12, 0);
		Host.Run(3f);
		Assert.Equal(shown, Host.Log.Any(l => l == "Warning: Periscope seen! Your periscope was spotted by an unidentified ship"));
	}

	// ---- their rules ----

	[Theory]
	[InlineData(Difficulty.Medium, 2, 9f)]
	[InlineData(Difficulty.Hard, 3, 8f)]
	public void PlacedConvoy_TakenFromLevel_ShipAboveDifficultyDropped(Difficulty difficulty, int count, float speed)
	{
		ShipInfo tanker = null;
		Play("Challenge01", difficulty, () =>
		{
			tanker = GameObject.Find("Convoy").GetComponentsInChildren<ShipInfo>().First(s => s.Type == "Tanker");
			tanker.m_minDifficulty = Difficulty.Hard;
		});
		Assert.Equal(count, Convoy.Instance.m_convoyShips.Count);
		Assert.Equal(count == 3, tanker != null);
		Assert.Equal(speed, Convoy.Instance.m_speed);
		Assert.Equal(180f, Convoy.Instance.m_heading, 3);
		Assert.Equal(State.idle, Convoy.Instance.m_convoyDestroyers.Single().m_state);
	}

	[Theory]
	[InlineData("", 8f)]
	[InlineData("Tanker", 9f)]			// a damaged ship no longer holds the convoy back
	[InlineData("Freighter", 8f)]
	[InlineData("Freighter Tanker", 9f)]	// all transports hit: the fastest of them
	public void ConvoySpeed_SlowestUndamagedShip_DamageAlertsEscorts(string damaged, float speed)
	{
		Play("Challenge01");
		foreach (string type in damaged.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
			Ship(type).ApplyDamage(10f);
		Assert.Equal(speed, Convoy.Instance.m_speed);
		Assert.Equal(damaged != "", Convoy.Instance.DestroyersAreEngaged());
	}

	[Theory]
	[InlineData(Difficulty.Medium, 180f)]
	[InlineData(Difficulty.Hard, 225f)]
	public void Convoy_ZigZagsOnHarderSettings(Difficulty difficulty, float heading)
	{
		Play("Challenge01", difficulty);
		Host.Run(125f);						// the first leg lasts 90 to 120 s
		Assert.Equal(heading, Convoy.Instance.m_heading, 3);
	}

	[Fact]
	public void Convoy_SteersForWaypoints_InNameOrder()
	{
		Play("Challenge01", Difficulty.Medium, () =>
		{
			Transform points = new GameObject("Waypoints").transform;
			foreach (string name in new[] { "B", "A" })
			{
				Transform p = new GameObject(name).transform;
				p.parent = points;
				p.position = new Vector3(name == "A" ? -5000 : 5000, 0, 2700);
			}
		});
		Host.Run(1.5f);
		Assert.InRange(Convoy.Instance.m_heading, 265f, 275f);
	}

	[Fact]
	public void LastShipSunk_EndsMission25SecondsLater()
	{
		Play("Challenge01");
		foreach (ShipInfo ship in Convoy.Instance.m_convoyShips.ToArray())
			ship.ApplyDamage(1000f);
		Host.Run(54f);						// 30 s going down, then the wait
		Assert.Empty(Convoy.Instance.m_convoyShips);
		Assert.Equal(GameSettings.e_MissionEndState.None, GameSettings.Instance.m_endState);
		Host.Run(2f);
		Assert.Equal(GameSettings.e_MissionEndState.ConvoyDestroyed, GameSettings.Instance.m_endState);
	}

	[Theory]
	[InlineData(100f, false)]
	[InlineData(400f, true)]
	public void Torpedo_DamagesOnlyPastArmingDistance(float distance, bool damages)
	{
		Play("Challenge01");
		ShipInfo tanker = Ship("Tanker");
		Torpedo.Launch(tanker.transform.position - new Vector3(0, 0, distance), 0f, tanker.gameObject);
		Host.Run(10f);
		Assert.Equal(damages, tanker.Health < tanker.maxHealth);
		Assert.Empty(Object.FindObjectsOfType(typeof(Torpedo)));
	}

	[Theory]
	[InlineData(true, 700f, 0f, true)]
	[InlineData(false, 700f, 0f, false)]	// submerged
	[InlineData(true, 1600f, 0f, false)]	// beyond range
	[InlineData(true, 1200f, 61f, false)]	// beyond its attack distance, no sighting for a minute
	public void ArmedShip_FiresOnlyAtSurfacedSubInRange(bool surface, float range, float wait, bool fires)
	{
		Play("Challenge01");
		Host.Run(wait);
		ShipInfo tanker = Ship("Tanker");
		Sub.position = tanker.transform.position + new Vector3(-range, -12, 0);
		if (surface)
			Hold("Depth", 0.1f);
		Host.Run(7f);
		Assert.Equal(fires, !tanker.GetComponent<DeckGunFire>().CanFire());
	}

	[Theory]
	[InlineData(true, 600f, Difficulty.Medium, 10f)]	// half the lookout's range: half its time
	[InlineData(true, 600f, Difficulty.Easy, 15f)]
	[InlineData(false, 600f, Difficulty.Medium, 0f)]	// scope down: never
	[InlineData(true, 1300f, Difficulty.Medium, 0f)]	// out of range: never
	public void Periscope_SpottedAfterTimeByDistance(bool scopeUp, float range, Difficulty difficulty, float seconds)
	{
		Play("Challenge01", difficulty);
		ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
		Sub.position = escort.transform.position + new Vector3(-range, -12, 0);
		if (!scopeUp)
			Press("Periscope Up/Down");
		Host.Run(seconds == 0f ? 25f : seconds - 0.5f);
		Assert.Equal(State.idle, escort.m_state);
		Host.Run(1f);
		Assert.Equal(seconds == 0f ? State.idle : State.hunting, escort.m_state);
	}

	[Fact]
	public void Escort_GivesUpHunt_AndRejoinsConvoy()
	{
		Play("Challenge01");
		ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
		Ship("Freighter").ApplyDamage(10f);	// the hit gives the sub away
		Sub.position = new Vector3(-6000, -12, 0);	// and it slips off
		Host.Run(110f);
		Assert.Equal(State.hunting, escort.m_state);
		Host.Run(15f);
		Assert.Equal(State.rejoinConvoy, escort.m_state);
		Host.Run(150f);
		Assert.Equal(State.idle, escort.m_state);
	}
}
