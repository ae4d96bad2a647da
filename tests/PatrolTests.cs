/*
 * Plays the patrol map level through the test host with a fixed seed. Each test sets the sub's
 * position, destination, fuel or lists on Patrol.Instance directly, then steps frames until a
 * dialog or a level change appears. Until bounds every wait at 3000 frames, so a condition that
 * never comes true falls through to the next assertion instead of hanging. The tests cover
 * encounters, resupply, running out of fuel, returning home, saving and loading, the old save
 * layout, map input and the pause menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The patrol map ("Patrol" level) and the encounters it leads into.
/// </summary>
public class PatrolTests : World
{
	/// <summary>
	/// Home base on the map. The fuel, rescue and return-home tests measure distances from it.
	/// </summary>
	static readonly Vector3 Home = new Vector3(-400, -300, 0);

	/// <summary>
	/// Unlike the menu tests' Key, this one steps only one frame after the release, because Until
	/// does the waiting.
	/// </summary>
	static void Key(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Step();
		Host.SetKey(key, false);
		Host.Step();
	}

	/// <summary>Steps frames until the condition holds (at most a minute of play).</summary>
	static void Until(Func<bool> done)
	{
		// Stops quietly at the limit, so the assertion after the call reports the failure.
		for (int i = 0; i < 3000 && !done(); i++)
			Host.Step();
	}

	Patrol StartPatrol()
	{
		// A fixed seed makes the map's reports, resupply points and timing the same on every run.
		UnityEngine.Random.seed = 2;
		Start("Patrol");
		return Patrol.Instance;
	}

	/// <summary>
	/// Counts the spot markers drawn; the tests expect one marker per convoy report.
	/// </summary>
	static int SpotMarkers { get { return GameObject.Find("Convoy Spotted Markers").transform.childCount; } }

	static string Text(string name) { return GameObject.Find(name).GetComponent<tk2dTextMesh>().text; }

	[Fact]
	public void PatrolRunsIntoAnEncounterAndBack()
	{
		Patrol p = StartPatrol();
		int reports = p.m_convoyReports.Count;
		Assert.Equal(reports, SpotMarkers);
		Host.Run(2f);
		Assert.StartsWith("Day 1, ", Text("TimeText"));
		// 113 is the full tank the resupply test expects, so any drop in fuel, together with a
		// move off Home, shows the sub is travelling.
		Assert.True(p.m_fuel < 113f && p.m_subPosition != Home);

		Until(() => GUIYesNoBox.IsOpen);
		Assert.StartsWith("Convoy spotted!", GUIYesNoBox.Instance.m_textString);
		// Escape declines the spotted convoy, which is then added as a report with its own marker.
		Key(KeyCode.Escape);
		Until(() => p.m_convoyReports.Count > reports);
		Assert.Equal(reports + 1, SpotMarkers);

		Until(() => GUIYesNoBox.IsOpen);
		// Return accepts the next offer and loads the random mission.
		Key(KeyCode.Return);
		Until(() => Application.loadedLevelName == "RandomMission");
		Host.Run(1f);
		Assert.False(p.m_convoySpotted);
		// The convoy's transport count follows the x of Patrol.m_convoyShipCounts.
		Assert.Equal(Patrol.m_convoyShipCounts.x, Convoy.Instance.m_convoyShips.Count(s => s.Role == ShipInfo.RoleType.Transport));

		// Escape opens the pause menu, whose Disengage leads back to the patrol.
		Key(KeyCode.Escape);
		Host.ClickGUI("Disengage");
		Until(() => Application.loadedLevelName == "Patrol");
		float progress = p.m_progress;
		Host.Run(1f);
		// The same Patrol object survives the round trip, and its encounter count of 2 covers both
		// offers.
		Assert.Same(p, Patrol.Instance);
		Assert.Equal(2, p.m_encounterCount);
		Assert.True(p.m_progress > progress);
	}

	[Fact]
	public void ResupplyRefuelsRearmsAndRepairs()
	{
		Patrol p = StartPatrol();
		p.m_fuel = 60f;
		p.m_torpedoes = 3;
		p.m_subDestroyedLocations.AddRange(new[] { SubDamage.e_Location.periscope, SubDamage.e_Location.aftTorpedo });
		// The resupply marker nearest home; its name is its point index.
		Transform marker = GameObject.Find("Resupply Markers").transform.Cast<Transform>().OrderBy(t => Vector3.Distance(t.position, Home)).First();
		int point = int.Parse(marker.name);
		// Putting the sub on the marker with its destination already reached triggers the offer.
		p.m_subPosition = p.m_targetDestination = marker.position;

		Until(() => GUIYesNoBox.IsOpen);
		Assert.Contains("about 20 hours", GUIYesNoBox.Instance.m_textString);
		Key(KeyCode.Return);
		Host.Run(3f);
		// Accepting fills fuel to 113 and torpedoes to 14, clears all damage and uses up the
		// point. The point leaves m_resupplyPoints, and its marker is destroyed, which Unity's
		// bool conversion reports as false.
		Assert.Equal(113f, p.m_fuel);
		Assert.Equal(14, p.m_torpedoes);
		Assert.Empty(p.m_subDestroyedLocations);
		Assert.DoesNotContain(point, p.m_resupplyPoints);
		Assert.False(marker);
		Assert.Equal(1, GameStats.Instance.resupplies);
		Assert.StartsWith("torpedoes: 14 ", Text("AmmoText"));
		// The time scale is back to 1 once the resupply is done.
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory]
	[InlineData(150f, "rescue your boat", Patrol.PatrolEndState.Complete)]
	[InlineData(200f, "lost at sea", Patrol.PatrolEndState.Sunk)]
	public void RunningOutOfFuelEndsThePatrolWithScoreAndStats(float fromBase, string news, Patrol.PatrolEndState end)
	{
		Patrol p = StartPatrol();
		GameStats.AddConvoy();
		// A convoy with a start time and two sunk ships is saved with the patrol so the score card
		// and stats have something to show.
		GameStats.currentConvoy.gameStartTime = 3000f;
		GameStats.currentConvoy.shipTypesSunk[0] = 2;
		p.Save();
		// The sub sits 150 or 200 units east of home with empty tanks, one case on each side of
		// the rescue distance.
		p.m_subPosition = Home + new Vector3(fromBase, 0, 0);
		p.m_fuel = 0f;
		UnityEngine.Random.seed = 1;	// the rescue roll comes out 0.25: rescued only within about 174 units of base

		Until(() => GUIInfoBox.IsOpen);
		Assert.Equal("You've run out of fuel.", GUIInfoBox.Instance.m_textString);
		Key(KeyCode.Return);
		Until(() => GUIInfoBox.IsOpen);
		Assert.Contains(news, GUIInfoBox.Instance.m_textString);
		Key(KeyCode.Return);
		Until(() => ScoreCard.IsOpen);
		Assert.Equal(end, p.m_endState);
		// The patrol save is deleted at the end in both cases.
		Assert.False(ES2.Exists("patrolSave"));
		Assert.All(ScoreCard.Instance.m_shipsSunk, s => Assert.Equal("3", s.name));
		// One score of 10000 is added to the current difficulty's score list.
		Assert.Equal(new List<int> { 10000 }, ES2.LoadList<int>(GameSettings.Difficulty + "_scores"));

		// Closing the score card shows the game stats.
		Key(KeyCode.Return);
		Until(() => GUIInfoBox.IsOpen);
		Assert.Contains("torpedoes hit/fired", GUIInfoBox.Instance.m_textString);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ReachingHomeBaseOffersToEndThePatrol(bool accept)
	{
		Patrol p = StartPatrol();
		p.Save();
		// The sub is 30 units from home with home as its destination, so it arrives within a few
		// frames.
		p.m_subPosition = Home + new Vector3(30, 0, 0);
		PatrolSubIcon.SetDestination(Home);

		Until(() => GUIYesNoBox.IsOpen);
		Assert.Equal("Return to base and complete your Patrol?", GUIYesNoBox.Instance.m_textString);
		Key(accept ? KeyCode.Return : KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(accept, ScoreCard.IsOpen);
		Assert.Equal(accept ? Patrol.PatrolEndState.Complete : Patrol.PatrolEndState.InProgress, p.m_endState);
		// Declining keeps the patrol going and its save in place; accepting completes it and
		// deletes the save.
		Assert.Equal(!accept, ES2.Exists("patrolSave"));
		Assert.False(GUIYesNoBox.IsOpen);
	}

	[Fact]
	public void SavedPatrolLoadsBack()
	{
		Patrol p = StartPatrol();
		Host.Run(1f);
		// The sub is stopped so its position is the same across the save and the load.
		p.m_targetDestination = p.m_subPosition;
		p.m_fuel = 77.5f;
		p.m_torpedoes = 9;
		p.m_subDestroyedLocations.Add(SubDamage.e_Location.periscope);
		p.Save();
		Vector3 position = p.m_subPosition;
		float progress = p.m_progress;
		// These references keep the saved lists; Equal compares their contents with what the new
		// instance loads.
		List<int> reports = p.m_convoyReports, points = p.m_resupplyPoints;

		Start("Patrol");
		p = Patrol.Instance;
		Assert.Equal(position, p.m_subPosition);
		// Progress may advance by up to 12 over the reload frames, so the test checks a range.
		Assert.InRange(p.m_progress, progress, progress + 12f);
		Assert.Equal(new[] { 77.5f, 9f }, new[] { p.m_fuel, p.m_torpedoes });
		Assert.Equal(reports, p.m_convoyReports);
		Assert.Equal(points, p.m_resupplyPoints);
		Assert.Equal(SubDamage.e_Location.periscope, Assert.Single(p.m_subDestroyedLocations));
		Assert.Equal(reports.Count, SpotMarkers);
	}

	/// <summary>A save of the old layout (one file a field) is patched by the main menu's first run.</summary>
	[Fact]
	public void OldPatrolSaveIsPatchedInTheOrderPatrolLoads()
	{
		Host.PersistentDataPath = DataPath;
		ES2.Save(true, "patrol/Saved");
		ES2.Save("Otto", "patrol/Name");
		ES2.Save(2, "patrol/Difficulty");
		ES2.Save(DateTime.Now.ToString(), "patrol/StartTime");
		ES2.Save(5000f, "patrol/Progress");
		ES2.Save(new Vector3(10, 20, 0), "patrol/Position");
		ES2.Save(new Vector3(30, 40, 0), "patrol/Destination");
		ES2.Save(new List<int> { 1, 4 }, "patrol/ResupplyPoints");
		ES2.Save(new List<int> { 6 }, "patrol/ConvoySpots");
		ES2.Save(new List<int> { 4000 }, "patrol/ConvoySpotTimes");
		foreach (var (key, value) in new[] { ("EncounterCount", 3), ("SubType", 0), ("Torpedoes", 9), ("Shells", 100), ("Decoys", 5), ("EndState", 0), ("NextConvoySpotTime", 9000) })
			ES2.Save(value, "patrol/" + key);
		ES2.Save(77.5f, "patrol/Fuel");
		ES2.Save(900f, "patrol/TimeToNextEncounter");
		ES2.Save(DateTime.Now.ToString(), "gameStats/starttime");
		ES2.Save(2, "gameStats/resupplies");
		ES2.Save(0, "gameStats/convoyCount");

		// The main menu runs first to patch the save; the patrol level then loads the patched
		// data.
		Start("Wrapper");
		Start("Patrol");
		Patrol p = Patrol.Instance;
		Assert.Equal("Otto", p.m_name);
		// Difficulty 2 in the old save loads as Hard.
		Assert.Equal(GameSettings.e_Difficulty.Hard, GameSettings.Difficulty);
		// The position is checked within one unit because the sub may move for a frame.
		Assert.InRange(Vector3.Distance(new Vector3(10, 20, 0), p.m_subPosition), 0f, 1f);
		Assert.Equal(new Vector3(30, 40, 0), p.m_targetDestination);
		Assert.Equal(new List<int> { 1, 4 }, p.m_resupplyPoints);
		Assert.Equal(new[] { 6, 4000, 3, 9, 100, 5, 9000 }, new[] { p.m_convoyReports[0], p.m_convoyReportTimes[0], p.m_encounterCount, p.m_torpedoes, p.m_shells, p.m_decoys, p.m_nextConvoyReportedTime });
		Assert.InRange(p.m_progress, 5000f, 5012f);
		Assert.Equal(77.5f, p.m_fuel, 1);
		// The time to the next encounter starts counting down from 900 once the patrol is loaded.
		Assert.True(p.m_timeToNextEncounter <= 900f);
		Assert.Empty(p.m_subDestroyedLocations);
		Assert.Equal(2, GameStats.Instance.resupplies);
	}

	/// <summary>Full tanks carry the sub 850 map units; the warning comes within 1.2 times the way home.</summary>
	[Theory]
	[InlineData(600f, null)]
	[InlineData(750f, "just enough fuel")]
	[InlineData(900f, "do not have enough fuel")]
	public void FuelRangeWarnsOnceWhenHomeIsNearlyOutOfReach(float fromBase, string warning)
	{
		Patrol p = StartPatrol();
		p.m_fuel = Patrol.m_maxFuel;
		// Worked cases: 600 × 1.2 = 720 is within the 850 range, so no warning. For 750, 900
		// exceeds 850 but 750 is still reachable, giving "just enough". 900 is beyond 850
		// outright.
		p.m_subPosition = p.m_targetDestination = Home + new Vector3(fromBase, 0, 0);
		// Three frames are enough for the check to run. The box then holds time at 0 until Return
		// closes it.
		Host.Step(3);
		Assert.Equal(warning != null, GUIInfoBox.IsOpen);
		if (warning == null)
			return;
		Assert.Contains(warning, GUIInfoBox.Instance.m_textString);
		Assert.Equal(0f, Time.timeScale);
		Key(KeyCode.Return);
		// Five more frames after Return and the box stays closed, so the warning does not come
		// straight back.
		Host.Step(5);
		Assert.False(GUIInfoBox.IsOpen);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TouchedDestinationMovesTheIconUnlessTheMenuIsOpen(bool menuOpen)
	{
		Patrol p = StartPatrol();
		if (menuOpen)
			Key(KeyCode.Escape);
		Host.SetMousePosition(new Vector3(612, 384, 0));	// 100 pixels right of the map camera's centre, kept inside the map
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Run(1f);

		// The expected point is the camera's centre x of -200 plus 78.125 world units for the 100
		// pixels, at the camera's y of -150. With the menu open the touch is ignored and the
		// destination stays at InitialDestination.
		Vector3 target = menuOpen ? GameObject.Find("InitialDestination").transform.position : new Vector3(-200 + 78.125f, -150, 0);
		Assert.Equal(target.x, p.m_targetDestination.x, 1);
		Assert.Equal(target.y, p.m_targetDestination.y, 1);
		Assert.Equal(p.m_targetDestination, GUIPatrol.Instance.m_destinationMarker.position);
		Vector3 icon = PatrolSubIcon.Instance.transform.position;
		// After a second the icon is 10 to 11 units from home towards the touch, or still within 1
		// unit when the touch was ignored.
		Assert.InRange(Vector3.Distance(Home, icon), menuOpen ? 0f : 10f, menuOpen ? 1f : 11f);
	}

	[Fact]
	public void DestinationAndFirstViewKeptInsideTheMap()
	{
		Patrol p = StartPatrol();
		Assert.Equal(new Vector3(-200, -150, -10), GameObject.Find("MapCamera").transform.position);
		// A destination beyond the corner is clamped to the map's edge at -600, -450.
		PatrolSubIcon.SetDestination(new Vector3(-797, -597, 0));
		Assert.Equal(new Vector3(-600, -450, 0), p.m_targetDestination);
	}

	[Fact]
	public void ReportsAndResupplyPointsFillingTheMapStillLeaveAFreePoint()
	{
		Patrol p = StartPatrol();
		// Every point from 0 to 9 that is not a resupply point becomes a report.
		// GetUnusedPointIndex must still return a point in neither list, and the report times must
		// stay matched one to one.
		p.m_convoyReports = Enumerable.Range(0, 10).Where(i => !p.m_resupplyPoints.Contains(i)).ToList();
		p.m_convoyReportTimes = p.m_convoyReports.ToList();
		int idx = GUIPatrol.Instance.GetUnusedPointIndex();
		Assert.DoesNotContain(idx, p.m_resupplyPoints.Concat(p.m_convoyReports));
		Assert.Equal(p.m_convoyReports.Count, p.m_convoyReportTimes.Count);
	}

	/// <summary>The engine fills a level object's public list field with an empty list.</summary>
	[Fact]
	public void ResumeWithAnEmptyHiddenListUnpauses()
	{
		StartPatrol();
		MenuPatrol.Instance.m_reactivateObjects = new List<GameObject>();
		// With an empty list to reactivate, Resume must still close the menu and set the time
		// scale back to 1.
		Key(KeyCode.Escape);
		Assert.Equal(0f, Time.timeScale);
		Host.ClickGUI("Resume");
		Host.Step();
		Assert.False(Menu.IsOpen());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CrossedConvoySpotMakesTheNextEncounterTheScriptedConvoy()
	{
		Patrol p = StartPatrol();
		// Three seconds in, so the first reports have been placed.
		Host.Run(3f);
		int reports = p.m_convoyReports.Count;
		Transform spot = GameObject.Find("Convoy Spotted Markers").transform.Cast<Transform>().OrderBy(t => Vector3.Distance(t.position, Home)).First();
		// Starting 15 units before the nearest spot marker and heading 15 units past it makes the
		// path cross it.
		p.m_subPosition = spot.position - new Vector3(15, 0, 0);
		PatrolSubIcon.SetDestination(spot.position + new Vector3(15, 0, 0));

		Until(() => GUIYesNoBox.IsOpen);
		// Crossing the marker flags the convoy as spotted with at least 5 transports, removes that
		// report and destroys its marker.
		Assert.True(p.m_convoySpotted);
		Assert.True(Patrol.m_convoyShipCounts.x >= 5);
		Assert.Equal(reports - 1, p.m_convoyReports.Count);
		Assert.False(spot);
	}
}
