/*
 * Plays encounter levels through the test host, with the constructor fixing the random seed at 7.
 * Tests drive the sub with axis holds, button presses and GUI messages, then read the sub's
 * movement, weapons, cameras, chart and damage state. Hold releases the axis and runs 0.4 s more,
 * so each input has finished before the next begins. The run times passed to Host.Run are long
 * enough for a dive, a torpedo run or a repair to finish, so changing speeds or timers in the game
 * shifts the expected values.
 */
using UnityEngine;
using Xunit;
using Cam = CameraSelect.CameraType;

/// <summary>
/// The player's sub in an encounter: movement, weapons, cameras, the chart and damage.
/// </summary>
public class SubTests : World
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from seed 7.
	/// </summary>
	public SubTests()
	{
		Random.seed = 7;
	}

	/// <summary>
	/// Holds a key of an axis (a button of the same name) for some seconds, then lets go until the
	/// axis has settled back to 0.
	/// </summary>
	static void Hold(string axis, float value, float seconds)
	{
		Host.SetAxis(axis, value);
		Host.Run(seconds);
		Host.SetAxis(axis, 0);
		Host.Run(0.4f);
	}

	/// <summary>
	/// Finds an object by name and reads the text of a named child's mesh.
	/// </summary>
	static string Text(string obj, string child)
	{
		return GameObject.Find(obj).transform.FindChild(child).GetComponent<tk2dTextMesh>().text;
	}

	[Fact]
	public void Sub_ThrottleRudderAndDepthButtonsDriveTheSub()
	{
		Start("Tutorial");
		SubMovement sub = SubMovement.Instance;
		// Each short hold steps the throttle once, to 2. A one-second hold keeps stepping until it
		// stops at 4, full ahead.
		Hold("Throttle", 1, 0.1f);
		Hold("Throttle", 1, 0.1f);
		Assert.Equal(2, sub.m_throttle);
		Hold("Throttle", 1, 1);
		Assert.Equal(4, sub.m_throttle);
		// Twenty seconds of right rudder turn the sub 10 to 90 degrees while it runs forward past
		// z 50.
		Hold("Rudder", 1, 20);
		Assert.InRange(sub.rotationy, 10f, 90f);
		Assert.True(sub.positionz > 50);
		Hold("Depth", -1, 1);		// crash dive: fast and straight to 120 m
		Host.Run(18);
		Assert.Equal(-120, sub.positiony);
		Hold("Depth", 1, 1);		// back to periscope depth
		Host.Run(55);
		Assert.Equal(-12, sub.positiony);
		Hold("Depth", -1, 0.1f);	// a step down: 50 m
		Host.Run(20);
		Assert.Equal(-50, sub.positiony);
	}

	[Fact]
	public void Weapons_ASpreadOnASolutionSinksAndScoresTheTarget()
	{
		Start("Challenge1");
		Host.Run(16);	// the tanker Bree dead ahead in the raised periscope
		Assert.Equal("Targeted", Text("TorpedoSolutionBar", "Text"));
		Assert.EndsWith("Bree", Text("ShipInfoCard", "Info/Name"));
		// A one-second hold fires a spread of three, leaving 5 of the 8 torpedoes.
		Hold("Fire Torpedo", 1, 1);
		Assert.Equal(5, SubWeapons.Instance.m_torpedoCount);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(Torpedo)).Length);
		Host.Run(85);
		ScoreCard.ScoreShip sunk = Assert.Single(ScoreCard.Instance.m_shipsSunk);
		Assert.Equal("Bree", sunk.name);
		// The target alone scores 9000, and two ships remain in the convoy.
		Assert.Equal(9000, ScoreCard.GetTotalScore());
		Assert.Equal(2, Convoy.Instance.m_convoyShips.Count);
	}

	[Fact]
	public void Cameras_ToggleWaitsForTheRisingScopeThenZoomAndPan()
	{
		Start("Tutorial");
		// The scope is raised while the chart is shown. Switch View then waits on a 3-second timer
		// before the periscope view opens.
		Press("Periscope Up/Down");
		Host.Run(4);
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		Press("Switch View");
		Assert.Equal(3f, GUI2D.Instance.m_periscopeUpTimer.m_duration);
		Host.Run(1.5f);
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		// Halfway through the timer, the disc's arc reads 0.5.
		Assert.Equal(0.5f, GUI2D.Instance.m_periscopeUpTimer.transform.FindChild("Disc").GetComponent<DiscGenerator>().m_arcLength, 1);
		Host.Run(1.5f);
		Assert.Equal(Cam.Periscope, CameraSelect.m_currentCameraType);
		Camera scope = CameraSelect.m_currentCamera.GetComponent<Camera>();
		// One zoom step narrows the scope to 30 degrees, shown as 2X.
		Hold("Zoom", 1, 0.1f);
		Assert.Equal(30f, scope.fieldOfView);
		Assert.Equal("2X", GUI2D.Instance.m_ZoomText.text);
		// Panning for one second turns the view about 30 degrees.
		Hold("Pan View Left/Right", 1, 1);
		Assert.InRange(scope.transform.eulerAngles.y, 28f, 32f);
		Press("Switch View");
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		Hold("Zoom", 1, 0.1f);
		// On the chart, zoom changes the orthographic size, which is 600 after one step.
		Assert.Equal(600f, Camera.main.orthographicSize);
	}

	[Fact]
	public void Chart_TintTilingBracketsMarkersAndClock()
	{
		Start("Challenge1");
		Press("Switch View");
		ChartMaterial chart = GameObject.Find("Chart").GetComponent<ChartMaterial>();
		// tinted for periscope depth, tiled for the starting zoom
		Assert.Equal(Color.Lerp(chart.m_minDepthColorSubmerged, chart.m_maxDepthColor, 12 / 200f), chart.m_material.color);
		// The tint's Lerp factor is 12 / 200 = 0.06. Tiling starts at 3.
		Assert.Equal(new Vector2(3, 3), chart.m_material.GetTextureScale("_Texture2"));
		Transform corner = Convoy.Instance.m_convoyShips[0].transform.FindChild("Bracket/Corner0");
		// The brackets on the first ship pulse: their size changes within half a second and stays
		// between 7.5 and 12.5.
		float size = corner.localScale.x;
		Host.Run(0.5f);
		Assert.NotEqual(size, corner.localScale.x);
		Assert.InRange(corner.localScale.x, 7.5f, 12.5f);
		Host.Run(15);	// the escort comes into sight too
		Press("Periscope Up/Down");
		Host.Run(1);
		// After the escort shows up and the scope is lowered, two last-known markers are yellow
		// and one is red.
		LastKnownPosition[] markers = Object.FindObjectsOfType(typeof(LastKnownPosition)) as LastKnownPosition[];
		Color[] colors = System.Array.ConvertAll(markers, m => m.transform.FindChild("LKTMarker/LKTMesh").GetComponent<Renderer>().material.color);
		Assert.Equal(2, System.Array.FindAll(colors, c => c == LastKnownPosition.m_yellow).Length);
		Assert.Single(System.Array.FindAll(colors, c => c == LastKnownPosition.m_red));
		Assert.Equal("00:00:16", Text("Clock", "Time"));
	}

	[Fact]
	public void Damage_AHitShowsTheMapAndCrushingEndsTheGame()
	{
		Start("RandomMission");
		GameSettings.Instance.m_displayDebug = true;	// the debug overlay's buttons
		Host.ClickGUI("Random Damage Sub");
		Host.Step(2);
		Assert.True(GUIDamageMap.IsOpen());
		Assert.Equal("Damage to " + GUIDamageMap.Instance.m_locdmg.name, GUIDamageMap.Instance.transform.FindChild("TextTitleMesh").GetComponent<tk2dTextMesh>().text);
		// One hit leaves its location Nominal. The hull part named like the location (case
		// ignored) must use the red material kept on DamageMatHolder.
		SubDamage.e_Location hit = GUIDamageMap.Instance.m_locdmg.location;
		Assert.Equal(SubDamage.e_DamageState.Nominal, SubDamage.Instance.GetDamageState(hit));
		Transform hull = GUIDamageMap.Instance.transform.FindChild("DamageMap/TypeVIIDamageMapMesh");
		Material red = hull.FindChild("DamageMatHolder").GetComponent<Renderer>().sharedMaterial;
		string redPart = null;
		foreach (Transform part in hull)
			if (part.name != "DamageMatHolder" && part.GetComponent<Renderer>().sharedMaterial == red)
				redPart = part.name;
		Assert.Equal(hit.ToString(), redPart, ignoreCase: true);
		// The hit also shakes the current camera.
		Assert.NotNull(CameraSelect.m_currentCamera.GetComponent<CameraShake>());
		Host.ClickGUI("Implode Sub");
		Host.Step(2);
		// Imploding puts the sub at -250, and 3.5 s later the score card opens with the mission
		// marked sunk.
		Assert.Equal(-250, SubMovement.Instance.positiony);
		Host.Run(3.5f);
		Assert.True(ScoreCard.IsOpen);
		Assert.Equal(GameSettings.e_MissionEndState.Sunk, GameSettings.Instance.m_endState);
	}

	[Theory]
	[InlineData(0.15f, 0f)]
	[InlineData(-0.15f, 0f)]
	[InlineData(-1f, -1f)]
	public void Sub_RudderAxisHasADeadZone(float axis, float rudder)
	{
		Start("Tutorial");
		Host.SetAxis("Rudder", axis);
		Host.Run(1);
		Assert.Equal(rudder, SubMovement.Instance.m_rudder);
	}

	[Fact]
	public void Sub_DestroyedEnginesHalveTopSpeed()
	{
		Start("Tutorial");
		Hold("Throttle", 1, 1);
		// Two hits destroy the engines. Full ahead, which reaches 7.6 when whole, then settles at
		// half that, 3.8.
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.engine);
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.engine);
		Host.Run(20);
		Assert.Equal(3.8f, SubMovement.Instance.m_speed, 3);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Cameras_GoingDeepDropsTheViewAndTheScopeStaysDown(bool bridge)
	{
		Start("Tutorial");
		if (bridge)
		{
			// Surfacing and then switching twice reaches the bridge view.
			Hold("Depth", 1, 0.1f);
			Host.Run(7);
			Press("Switch View");
			Press("Switch View");
		}
		Assert.Equal(bridge ? Cam.Bridge : Cam.Periscope, CameraSelect.m_currentCameraType);
		// A crash dive forces the chart and hides the scope button. Switching is then refused and
		// logged as being under water.
		Hold("Depth", -1, 1);
		Host.Run(20);
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		Assert.False(GUI2D.Instance.m_scopeButton.activeSelf);
		Press("Switch View");
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		Assert.Contains(Host.Log, l => l.StartsWith("Camera type Periscope was under water"));
		// Two presses of the scope key at depth leave the scope down.
		Press("Periscope Up/Down");
		Press("Periscope Up/Down");
		Assert.False(SubMovement.Instance.m_scopeUp);
	}

	[Fact]
	public void Cameras_ZoomLevelsClampAndTheBridgeMovesItsNearPlane()
	{
		Start("Tutorial");
		Camera scope = CameraSelect.m_currentCamera.GetComponent<Camera>();
		// Four zoom steps stop at the last level: 20 degrees, shown as 3X.
		for (int i = 0; i < 4; i++)
			Hold("Zoom", 1, 0.1f);
		Assert.Equal(20f, scope.fieldOfView);
		Assert.Equal("3X", GUI2D.Instance.m_ZoomText.text);
		Hold("Depth", 1, 0.1f);
		Host.Run(8);
		Press("Switch View");
		Press("Switch View");
		Assert.Equal(Cam.Bridge, CameraSelect.m_currentCameraType);
		Camera bridge = CameraSelect.m_currentCamera.GetComponent<Camera>();
		// The bridge starts at 60 degrees. Zooming in to 45 moves the near plane to 4, and zooming
		// back out returns it to 0.5.
		Assert.Equal(60f, bridge.fieldOfView);
		Hold("Zoom", 1, 0.1f);
		Assert.Equal(45f, bridge.fieldOfView);
		Assert.Equal(4f, bridge.nearClipPlane);
		Hold("Zoom", -1, 0.1f);
		Assert.Equal(0.5f, bridge.nearClipPlane);
	}

	[Theory]
	[InlineData(false, 0f, 50f)]
	[InlineData(true, 0f, 310f)]
	[InlineData(false, 25f, 50f)]	// after two turns by keys
	public void Cameras_SwipeAcrossHalfTheScreenTurnsTheView(bool invert, float keys, float turn)
	{
		Start("Tutorial");
		GameSettings.Instance.m_invertPan = invert;
		Hold("Pan View Left/Right", 1, keys);
		// The expected heading is taken after any key turns and wrapped at 360. Inverted pan gives
		// 310, which is 50 the other way.
		float heading = (CameraSelect.m_currentCamera.transform.eulerAngles.y + turn) % 360f;
		// The drag runs from x 100 to 612, a distance of 512 pixels.
		Host.SetMousePosition(new Vector3(100, 300, 0));
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMousePosition(new Vector3(612, 300, 0));
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Step();
		Assert.Equal(heading, CameraSelect.m_currentCamera.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void Cameras_AShakeFadesAndTheChartLooksStraightDownAgain()
	{
		Start("Tutorial");
		Press("Switch View");
		// Damage shakes the chart camera off its straight-down 90, 0, 0. After 2.5 s the shake
		// component is gone and the angles are back within 0.01.
		ShipInfo.Get(SubMovement.Instance).ApplyDamage(10);
		Host.Step();
		Assert.True(Vector3.Distance(new Vector3(90, 0, 0), Camera.main.transform.eulerAngles) > 0.1f);
		Host.Run(2.5f);
		Assert.Null(Camera.main.GetComponent<CameraShake>());
		Assert.True(Vector3.Distance(new Vector3(90, 0, 0), Camera.main.transform.eulerAngles) < 0.01f);
	}

	[Fact]
	public void Weapons_DeckGunFiresOnlySurfacedAndDecoysOnlySubmerged()
	{
		Start("Challenge1");
		Host.Run(11);
		SubWeapons w = SubWeapons.Instance;
		// Submerged at 11 s, neither the gun nor a decoy goes off, so 160 shells and 5 decoys
		// remain.
		Press("Fire Deck Gun");
		Press("Launch Decoy");
		Assert.Equal(160, w.m_shellCount);
		Assert.Equal(5, w.m_decoyCount);
		Hold("Depth", 1, 0.1f);	// surface
		Host.Run(7);
		Press("Fire Deck Gun");	// the second shot waits for the reload
		Press("Fire Deck Gun");
		Press("Launch Decoy");
		// Only one shell leaves, and no decoy is launched while surfaced.
		Assert.Equal(159, w.m_shellCount);
		Assert.Equal(5, w.m_decoyCount);
		Host.Run(10);
		// The hit takes the ship from the 150 health seen in the arming-range test down to 140.
		Assert.Equal(140f, Convoy.Instance.m_convoyShips[1].Health);	// the shell hit Bree
	}

	[Fact]
	public void Weapons_ADecoyAnswersTheEscortsPingsUntilItDiesOut()
	{
		Start("Patrol");	// a patrol's encounter keeps its stats
		Patrol.m_convoyShipCounts = new Vector2(1, 1);
		Host.LoadLevel("RandomMission");
		Host.Run(5);	// past the sonar's deaf time at the start
		Assert.False(GameObject.Find("HUDShipMarker").transform.FindChild("HUDShipMarkerMesh").gameObject.activeSelf);	// no ship in view
		ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
		ShipInfo escortInfo = ShipInfo.Get(escort);
		Transform sub = SubMovement.Instance.transform;
		// The sub is placed 400 units from the escort at periscope depth before the escort is told
		// of a sighting.
		Vector3 start = sub.position = escort.transform.position + new Vector3(-400, -12, 0);
		escort.SubSighted(new Vector3(0, 0, -5000));
		Host.Step();	// the hunt's first ping finds the sub
		// The sub moves to the decoy spot and launches; the escort's sighting still points at the
		// start.
		Vector3 decoy = sub.position = start + new Vector3(-200, 0, -200);
		Press("Launch Decoy");
		Assert.True(Vector3.Distance(start, escortInfo.GetSubSighting()) < 1f);	// launching gives nothing away
		// Once the sub moves away, the next pings are answered by the decoy. The sighting and the
		// reply ring sit on it, and one decoy ping and one sub ping are counted.
		sub.position = start + new Vector3(200, 0, -400);
		Host.Run(6);
		Assert.True(Vector3.Distance(decoy, escortInfo.GetSubSighting()) < 1f);
		Assert.True(Vector3.Distance(decoy, Object.FindObjectOfType<PingRingReply>().transform.position) < 1f);
		Assert.Equal(1, GameStats.currentConvoy.decoyPinged);
		Assert.Equal(1, GameStats.currentConvoy.subPinged);
		Host.Run(60);	// died out: the sub answers again
		Assert.True(Vector3.Distance(sub.position, escortInfo.GetSubSighting()) < 1f);
		Assert.True(GameStats.currentConvoy.subPinged > 1);
	}

	[Fact]
	public void Cameras_TheDeckGunViewOnlySurfacedWithTheGunWhole()
	{
		Start("Challenge1");
		GameObject hud = GameObject.Find("GUI2D");
		// Submerged, the message is ignored and the deck gun button is hidden.
		hud.SendMessage("DeckGunButtonPressed");
		Assert.NotEqual(Cam.DeckGun, CameraSelect.m_currentCameraType);
		Assert.False(GUI2D.Instance.m_deckGunButton.activeSelf);
		Hold("Depth", 1, 0.1f);	// surface
		Host.Run(7);
		Assert.True(GUI2D.Instance.m_deckGunButton.activeSelf);
		hud.SendMessage("DeckGunButtonPressed");
		Assert.Equal(Cam.DeckGun, CameraSelect.m_currentCameraType);
		Press("Switch View");
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		// Two hits destroy the gun, which hides the button again and leaves the chart up when the
		// message is sent.
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.deckGun);
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.deckGun);
		Host.Step();
		Assert.False(GUI2D.Instance.m_deckGunButton.activeSelf);
		hud.SendMessage("DeckGunButtonPressed");
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
	}

	[Theory]
	[InlineData(90f, 8)]
	[InlineData(180f, 7)]
	public void Weapons_TubesFireOnlyWithinTheBowOrSternArc(float pan, int left)
	{
		Start("Challenge1");
		// Panning runs at about 30 degrees a second. At 90 degrees abeam nothing fires and all 8
		// stay; at 180, astern, one tube fires and 7 stay.
		Hold("Pan View Left/Right", 1, pan / 30f);	// no ship in view: the torpedo goes along the view
		Press("Fire Torpedo");
		Assert.Equal(left, SubWeapons.Instance.m_torpedoCount);
	}

	[Fact]
	public void Weapons_ATorpedoInsideTheArmingRangeDoesNoHarm()
	{
		Start("Challenge1");
		Host.Run(11);
		ShipInfo bree = Convoy.Instance.m_convoyShips[1];
		SubMovement.Instance.transform.position = bree.transform.position + new Vector3(0, -12, -100);	// 25 m off her bow
		Host.Step();
		Assert.Equal("Inside Arming Range", Text("TorpedoSolutionBar", "Text"));
		Press("Fire Torpedo");
		Host.Run(2);
		// The torpedo is spent (7 left), but none is in the water and the ship keeps its 150
		// health.
		Assert.Equal(7, SubWeapons.Instance.m_torpedoCount);
		Assert.Empty(Object.FindObjectsOfType(typeof(Torpedo)));
		Assert.Equal(150f, bree.Health);
	}

	[Fact]
	public void Weapons_AChallengeSetsTheAmmoAndMinusOneKeepsTheDefault()
	{
		Start("Challenge3");
		SubWeapons w = SubWeapons.Instance;
		// Challenge 3 sets 4 torpedoes and 6 decoys, while its shells keep the 160 that Challenge1
		// also has.
		Assert.Equal(4, w.m_torpedoCount);
		Assert.Equal(160, w.m_shellCount);
		Assert.Equal(6, w.m_decoyCount);
	}

	[Fact]
	public void Damage_ASecondHitDestroysTheBowTubes()
	{
		Start("Challenge1");
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.foreTorpedo);
		// The first hit leaves the bow tubes Nominal and still firing (8 to 7). The second makes
		// them D, and the next press fires nothing.
		Assert.Equal(SubDamage.e_DamageState.Nominal, SubDamage.Instance.GetDamageState(SubDamage.e_Location.foreTorpedo));
		Press("Fire Torpedo");
		Assert.Equal(7, SubWeapons.Instance.m_torpedoCount);
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.foreTorpedo);
		Assert.Equal(SubDamage.e_DamageState.D, SubDamage.Instance.GetDamageState(SubDamage.e_Location.foreTorpedo));
		Press("Fire Torpedo");
		Assert.Equal(7, SubWeapons.Instance.m_torpedoCount);
	}

	[Fact]
	public void Damage_ADestroyedPeriscopeTakesItsView()
	{
		Start("Tutorial");
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.periscope);
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.periscope);
		Host.Step();
		// A destroyed periscope forces the chart, hides the scope button and refuses the switch.
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
		Assert.False(GUI2D.Instance.m_scopeButton.activeSelf);
		Press("Switch View");
		Assert.Equal(Cam.Chart, CameraSelect.m_currentCameraType);
	}

	[Theory]
	[InlineData(SubDamage.e_Location.engine, SubDamage.e_DamageState.Undamaged)]
	[InlineData(SubDamage.e_Location.periscope, SubDamage.e_DamageState.Nominal)]
	public void Damage_TheCrewRepairsInAMinuteSurfaceOnlyPartsWhenSurfaced(SubDamage.e_Location part, SubDamage.e_DamageState after)
	{
		Start("Tutorial");
		SubDamage.Instance.DamageLocation(part);
		// After 61 s an engine hit is repaired to Undamaged, but a periscope hit stays Nominal
		// while the sub is submerged.
		Host.Run(61);
		Assert.Equal(after, SubDamage.Instance.GetDamageState(part));
	}

	[Theory]
	[InlineData(-2, 2)]
	[InlineData(1, 5)]
	[InlineData(2, 30)]
	public void Chart_TilingFollowsTheZoom(int steps, int tiling)
	{
		Start("Tutorial");
		Press("Switch View");
		for (int i = 0; i < Mathf.Abs(steps); i++)
			Hold("Zoom", Mathf.Sign(steps), 0.1f);
		Assert.Equal(new Vector2(tiling, tiling), GameObject.Find("Chart").GetComponent<ChartMaterial>().m_material.GetTextureScale("_Texture2"));
	}

	[Theory]
	[InlineData(1, 0.1f, 6, 4)]
	[InlineData(-1, 0.1f, 6, -2)]
	[InlineData(-1, 1f, 1, -2)]
	public void Sub_ThrottleStopsAtFullAheadAndFullAstern(int key, float seconds, int presses, int throttle)
	{
		Start("Tutorial");
		for (int i = 0; i < presses; i++)
			Hold("Throttle", key, seconds);
		Assert.Equal(throttle, SubMovement.Instance.m_throttle);
		Host.Run(20);
		Assert.Equal(7.6f * throttle / 4, SubMovement.Instance.m_speed, 3);
	}

	[Fact]
	public void Cameras_TheChartPansByKeysAndCenterViewBringsItBack()
	{
		Start("Tutorial");
		Press("Switch View");
		// Panning the chart for a second moves the camera to x 950–1100, and Center View puts it
		// back over the sub.
		Hold("Pan View Left/Right", 1, 1);
		Assert.InRange(Camera.main.transform.position.x, 950f, 1100f);
		Press("Center View");
		Assert.Equal(SubMovement.Position.x, Camera.main.transform.position.x);
	}

	[Fact]
	public void Weapons_ASecondSpreadFiresWhatIsLeftThenTheBarSaysOutOfTorpedoes()
	{
		Start("Challenge3");
		// Challenge 3 has 4 torpedoes: the first spread fires 3 and the second fires the 1 left,
		// so all 4 are in the water and the bar reads "out of torpedoes".
		Hold("Fire Torpedo", 1, 1);
		Hold("Fire Torpedo", 1, 1);
		Assert.Equal(0, SubWeapons.Instance.m_torpedoCount);
		Assert.Equal(4, Object.FindObjectsOfType(typeof(Torpedo)).Length);
		Assert.Equal("out of torpedoes", Text("TorpedoSolutionBar", "Text"));
	}
}
