// The engine's part for the game's levels: the objects each level's scene holds, named and filled in as
// the scripts find and read them, and the prefabs and resources they instantiate and load. Art is blank.
using System;
using UnityEngine;
using Role = ShipInfo.RoleType;

public static class Levels
{
	/// <summary>
	/// The stats server address from Install; Common copies it into each level's
	/// Database.m_serverURL.
	/// </summary>
	static string s_serverUrl;
	/// <summary>
	/// PrefabManager's list, built once in Install; Common hands this same array to every level's
	/// PrefabManager, so its order is the index order the scripts use.
	/// </summary>
	static Transform[] s_prefabs;
	/// <summary>
	/// Ship prefabs indexed by their ShipInfo.Level: transports 0 to 2 and escorts 0 to 1.
	/// PlaceConvoy picks from these by slot, and Common gives both arrays to each level's
	/// ShipDatabase.
	/// </summary>
	static GameObject[] s_transports, s_escorts;
	/// <summary>
	/// Entry i holds the challenge numbered i + 1, so "Challenge3" in StartAt reads entry 2.
	/// </summary>
	static Challenge[] s_challenges;
	static GameObject s_resupplyMarker, s_spotMarker;
	/// <summary>
	/// Pool sources for FXManager, handed over in BuildEncounter.
	/// </summary>
	static Transform s_pingRing, s_pingReply, s_lastKnown;
	/// <summary>The GameSettings object's m_displayDebug, as a level's scene sets it (the host's --debug).</summary>
	public static bool DisplayDebug;
	/// <summary>
	/// Used as challenge names, as convoy ship names by slot and as every ship's m_names. Challenge
	/// indexes and PlaceConvoy's slots 0 to 2n must stay inside these ten entries.
	/// </summary>
	static readonly string[] s_names = { "Ada", "Bree", "Cora", "Dale", "Edda", "Faro", "Gala", "Hale", "Iona", "Juno" };

	/// <summary>
	/// Makes the prefabs and resources, keeps saves under dataPath and sends stats to the server; every
	/// level loaded afterwards is built by Build. Host.Reset removes all this, so call it after each Reset.
	/// </summary>
	public static void Install(string dataPath, string statsServerUrl)
	{
		Host.PersistentDataPath = dataPath;
		s_serverUrl = statsServerUrl;
		// The builder is set before any level loads, so the first Host.LoadLevel already goes
		// through Build.
		Host.LevelBuilder = Build;
		// Each clip is 44100 samples of mono at 44100 Hz, which is one second of silence
		// registered under its own name.
		foreach (string clip in new[] { "click", "SingleBell", "TypewriterLoop", "DiveKlaxon", "ShipEngine" })
			Host.Register(clip, AudioClip.Create(clip, 44100, 1, 44100, false));

		// PrefabManager's prefabs, in e_Prefab order
		GameObject button = Prefab("MenuButton");
		// Text meshes and sliced sprites made here are children of the prefab, so they are copied
		// with it.
		Text("TextMesh", button.transform);
		GameObject slider = Prefab("MenuSlider");
		Text("TextMesh", slider.transform);
		Sliced("Bar", slider.transform, 300, 20);
		GameObject progress = Popup("GUIProgressBar", typeof(GUIProgressBar));
		Sliced("Bar", Make("ProgressBar", progress.transform).transform, 400, 20);
		GameObject input = Prefab("GUITextInput", typeof(GUITextInput));
		Make("TextInput", input.transform, typeof(tk2dUITextInput));
		Text("Label", input.transform);
		GameObject gameInfo = Prefab("GameInfo", typeof(GameInfo));
		// The prefab gets the same fixed strings that Common gives each level's own GameInfo.
		SetUp(gameInfo.GetComponent<GameInfo>());
		// Eight entries, turned into transforms by Array.ConvertAll; each one's position in this
		// list is its PrefabManager index.
		s_prefabs = Array.ConvertAll(new[] { button, Prefab("MenuCamera", typeof(Camera)), slider,
			Popup("GUIInfoBox", typeof(GUIInfoBox), "OKButton", "BGNoButton"), progress, input,
			Popup("MenuYesNoBox", typeof(GUIYesNoBox), "YesButton", "NoButton"), gameInfo }, g => g.transform);

		// The damage map is not in PrefabManager's list; it is registered by name below.
		GameObject map = Popup("GUIDamageMap", typeof(GUIDamageMap));
		Text("TextTitleMesh", map.transform);
		Text("TextDescriptionMesh", map.transform);
		Transform mapRoot = Make("DamageMap", map.transform).transform;
		Make("DamageMapCamera", mapRoot, typeof(tk2dCamera));
		Transform hull = Make("TypeVIIDamageMapMesh", mapRoot).transform;
		// One mesh per SubDamage.e_Location name with its first letter raised, so a member named
		// "bow" would give a child "Bow".
		foreach (string part in Enum.GetNames(typeof(SubDamage.e_Location)))
			Mesh(char.ToUpper(part[0]) + part.Substring(1), hull);
		Mesh("DamageMatHolder", hull);
		Host.Register("GUIDamageMap", map);
		GameObject implosion = Prefab("ImplosionEffect", typeof(ImplosionEffect));
		// The ring's disc runs from radius 20 to 25.
		DiscGenerator ring = Mesh("CollapsingRing", implosion.transform, typeof(DiscGenerator)).GetComponent<DiscGenerator>();
		ring.m_innerRadius = 20f;
		ring.m_outerRadius = 25f;
		Host.Register("ImplosionEffect", implosion);

		// FXManager's pooled effects
		s_pingRing = Prefab("PingRing", typeof(PingRing)).transform;
		Mesh("PingRingMesh", s_pingRing);
		s_pingReply = Prefab("PingRingReply", typeof(PingRingReply)).transform;
		Transform align = Make("Alignment", s_pingReply).transform;
		// Three meshes, SinglePolyMesh1 to SinglePolyMesh3, under one Alignment parent.
		for (int i = 1; i <= 3; i++)
			Mesh("SinglePolyMesh" + i, align);
		s_lastKnown = Prefab("LastKnownPosition", typeof(LastKnownPosition)).transform;
		Mesh("LKTMesh", Make("LKTMarker", s_lastKnown).transform);
		Make("ETMarker", s_lastKnown);
		Mesh("Line", s_lastKnown, typeof(LineGenerator));
		Mesh("PointerLine", s_lastKnown, typeof(LineGenerator));

		// ShipDatabase's ships by level; escorts and the armed transport carry a deck gun
		Type[] cargo = { typeof(ConvoyCargoShip) }, armedCargo = { typeof(ConvoyCargoShip), typeof(DeckGunFire), typeof(ConvoyArmedShip) };
		Type[] escort = { typeof(ConvoyDestroyer), typeof(PeriscopeDetection), typeof(DeckGunFire), typeof(ConvoyArmedShip) };
		// The arguments are type, role, level, top speed, health, displacement, length and extra
		// components. Each level number matches the ship's index in its array, and only the Tanker
		// carries the armed cargo set.
		s_transports = new[] { Ship("Freighter", Role.Transport, 0, 9, 100, 5000, 120, cargo),
			Ship("Tanker", Role.Transport, 1, 8, 150, 9000, 150, armedCargo), Ship("Liner", Role.Transport, 2, 11, 250, 20000, 200, cargo) };
		s_escorts = new[] { Ship("Corvette", Role.Escort, 0, 16, 80, 900, 60, escort), Ship("Destroyer", Role.Escort, 1, 18, 100, 1400, 100, escort) };

		// the challenges are prefabs, so the one launched outlives the main menu
		s_challenges = new Challenge[ChallengeMenu.ChallengeCount];
		for (int i = 0; i < s_challenges.Length; i++)
		{
			// Prefab names and indexes are 1-based, so i = 0 gives "Challenge1" with index 1.
			Challenge c = s_challenges[i] = Prefab("Challenge" + (i + 1), typeof(Challenge)).GetComponent<Challenge>();
			c.index = i + 1;
			c.name = s_names[i];
			c.type = "Convoy attack";
			// For i = 0 this reads "2 transports with 1 escorts.", which matches PlaceConvoy(1): n
			// + 1 transports and n escorts.
			c.description = (i + 2) + " transports with " + (i + 1) + " escorts.";
			c.image = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			c.timeOfDay = (Lighting.e_TimeOfDay)(i + 1);
			c.lightRig = Lighting.e_LightRig.Clear;
			c.startSubmerged = true;
			// Each challenge has two fewer torpedoes than the one before: challenge 1 gets 8 and
			// challenge 2 gets 6.
			c.torpedoCount = 8 - 2 * i;
		}
		s_resupplyMarker = Prefab("ResupplyMarker");
		s_spotMarker = Prefab("ConvoySpotMarker", typeof(ConvoySpotMarker));
	}

	/// <summary>
	/// A clean world at a level, for tests: ends the session, installs, loads the main menu as the game
	/// starts, picks the level's game type (or challenge) as the menu would, then loads the level.
	/// </summary>
	public static void StartAt(string level, string dataPath, string statsServerUrl)
	{
		// Host.Reset removes what Install made, so Install has to run again right after it.
		Host.Reset();
		Install(dataPath, statsServerUrl);
		// The main menu always loads first, so menu-side objects and settings exist before the
		// level is chosen.
		Host.LoadLevel("Wrapper");
		if (level == "Wrapper")
			return;
		// For "Challenge3", Substring(9) gives "3", so s_challenges[2] is set as the challenge.
		if (level.StartsWith("Challenge"))
			GameSettings.SetChallenge(s_challenges[int.Parse(level.Substring("Challenge".Length)) - 1]);
		else
			GameSettings.SetGameType((GameSettings.e_GameType)Enum.Parse(typeof(GameSettings.e_GameType), level));
		Host.LoadLevel(level);
	}

	/// <summary>
	/// Host.LevelBuilder: "Wrapper" (main menu), "Patrol" (patrol map), and the encounters
	/// "RandomMission", "Tutorial" and "ChallengeNN".
	/// </summary>
	public static void Build(string level)
	{
		// Every name besides these two goes to BuildEncounter; only names that start with
		// "Challenge" get a placed convoy there.
		if (level == "Wrapper")
			BuildWrapper();
		else if (level == "Patrol")
			BuildPatrol();
		else
			BuildEncounter(level);
	}

	/// <summary>
	/// What every level holds. Objects kept across levels that don't remove their own copies are made
	/// only when missing.
	/// </summary>
	static void Common(GameState.e_GameState state)
	{
		// GameSettings outlives level loads, so m_displayDebug is only set when the object is
		// first made.
		if (!GameObject.Find("GameSettings"))
			Make("GameSettings", null, typeof(GameSettings)).GetComponent<GameSettings>().m_displayDebug = DisplayDebug;
		(GameObject.Find("Database") ?? Make("Database", null, typeof(Database))).GetComponent<Database>().m_serverURL = s_serverUrl;
		// From here on, each object is made fresh for every level.
		SetUp(Make("GameInfo", null, typeof(GameInfo)).GetComponent<GameInfo>());
		// The same s_prefabs array from Install is handed to each level's PrefabManager.
		Make("PrefabManager", null, typeof(PrefabManager)).GetComponent<PrefabManager>().m_prefabs = s_prefabs;
		Make("GameState", null, typeof(GameState)).GetComponent<GameState>().m_gameState = state;
		Make("InputHandler", null, typeof(InputHandler));
		Make("PoolMgr", null, typeof(PoolMgr));
		ShipDatabase ships = Make("ShipDatabase", null, typeof(ShipDatabase)).GetComponent<ShipDatabase>();
		ships.m_transports = s_transports;
		ships.m_escorts = s_escorts;
	}

	static void SetUp(GameInfo info)
	{
		info.companyName = "Company";
		info.productName = "Game";
		info.bundleVersion = "1.6.0";
	}

	static void BuildWrapper()
	{
		Common(GameState.e_GameState.Wrapper);
		Make("Purchasing", null, typeof(Purchasing));
		Make("MenuWrapper", null, typeof(MenuWrapper));

		// The menu gets the same challenge prefabs that StartAt passes to
		// GameSettings.SetChallenge.
		Transform menu = Make("ChallengeMenu", null, typeof(ChallengeMenu)).transform;
		menu.GetComponent<ChallengeMenu>().m_allChallenges = s_challenges;
		Transform ui = Make("UI", menu).transform, text = Make("Text", ui).transform, buttons = Make("Buttons", ui).transform;
		foreach (string t in new[] { "TitleText", "TypeText", "DescriptionText" })
			Text(t, text);
		Make("Image", ui, typeof(SpriteRenderer));
		Make("NextButton", buttons);
		Make("BackButton", buttons);
		// Play buttons and best-time texts sit under separate parents inside Difficulty.
		Transform difficulty = Make("Difficulty", ui).transform, playButtons = Make("Buttons", difficulty).transform, times = Make("BestTimes", difficulty).transform;
		// The loop runs from 0 up to Sim inclusive, making one button and one time text for each
		// difficulty, named "0", "1" and so on.
		for (int i = 0; i <= (int)GameSettings.e_Difficulty.Sim; i++)
		{
			Make(i.ToString(), playButtons);
			Text(i.ToString(), times);
		}

		Transform store = Make("GUIPurchasing", null, typeof(GUIPurchasing)).transform;
		Text("text", Make("InfoBox", store).transform);
		Make("Restore", store);
		GUIPurchasing purchasing = store.GetComponent<GUIPurchasing>();
		// Each store button is assigned to its GUIPurchasing field right after it is made.
		purchasing.m_BuyButtonWarPatrol = Buy("WarPatrolButton", store);
		purchasing.m_BuyButtonRandomMission = Buy("RandomMissionButton", store);
		purchasing.m_BuyButtonChallenge2 = Buy("Challenge2Button", store);
		purchasing.m_BuyButtonChallenge3 = Buy("Challenge3Button", store);
	}

	/// <summary>
	/// Builds a purchase button with three text meshes and a 400 by 100 background, and returns its
	/// PurchaseButton component.
	/// </summary>
	static PurchaseButton Buy(string name, Transform parent)
	{
		Transform b = Make(name, parent, typeof(PurchaseButton)).transform;
		foreach (string t in new[] { "TitleText", "DescriptionText", "UnlockedText" })
			Text(t, b);
		Sliced("BG", b, 400, 100);
		return b.GetComponent<PurchaseButton>();
	}

	static void BuildEncounter(string level)
	{
		bool tutorial = level == "Tutorial";
		// The Tutorial gets its own game state; every other encounter, random or challenge, runs
		// as a convoy encounter.
		Common(tutorial ? GameState.e_GameState.Tutorial : GameState.e_GameState.ConvoyEncounter);
		// The Convoy component sits on an object named "Startup".
		Make("Startup", null, typeof(Convoy));
		// The number is used 1-based here, so "Challenge2" calls PlaceConvoy(2) and gives 3
		// transports and 2 escorts.
		if (level.StartsWith("Challenge"))
			PlaceConvoy(int.Parse(level.Substring("Challenge".Length)));

		GameObject sub = Make("Sub", null, typeof(SubMovement), typeof(ShipInfo), typeof(SubDamage), typeof(SubWeapons));
		// Scripts find the sub through this tag.
		sub.tag = "Submersible";
		ShipInfo subInfo = sub.GetComponent<ShipInfo>();
		subInfo.Type = subInfo.Name = "Submarine";
		subInfo.Length = 67f;
		// Three seconds of mono silence at 44100 Hz.
		Make("PeriscopeSound", sub.transform, typeof(AudioSource)).GetComponent<AudioSource>().clip = AudioClip.Create("Periscope", 3 * 44100, 1, 44100, false);
		Make("DeckGun", sub.transform, typeof(DeckGunFire));
		Mesh("Hull", sub.transform);
		// first-person views ride on the sub: the periscope head clears the water at periscope depth
		Cam("PeriscopeCamera", sub.transform, new Vector3(0, 12.5f, 0), typeof(CameraPan));
		Cam("BridgeCamera", sub.transform, new Vector3(0, 5, 5), typeof(CameraPan));
		Cam("DeckGunCamera", sub.transform, new Vector3(0, 3, 15), typeof(CameraPan));

		// The Clear and Overcast rigs each hold one Light; the Overcast light is dimmed to 0.6.
		Transform lighting = Make("Lighting", null, typeof(Lighting), typeof(UnderwaterLighting)).transform;
		Make("Light", Make("Clear", lighting).transform, typeof(Light));
		Make("Light", Make("Overcast", lighting).transform, typeof(Light)).GetComponent<Light>().intensity = 0.6f;
		Mesh("Water_Low", null, typeof(WaterMesh));
		Mesh("Poster", null, typeof(PosterToCamera));
		GameObject chart = Mesh("Chart", null, typeof(ChartMaterial), typeof(PerCameraVisibility));
		// ChartMaterial gets the renderer's material.
		chart.GetComponent<ChartMaterial>().m_material = chart.GetComponent<Renderer>().material;
		// The chart is only visible to the Chart camera type.
		chart.GetComponent<PerCameraVisibility>().m_visibleTo = new[] { CameraSelect.CameraType.Chart };
		FXManager fx = Make("FXManager", null, typeof(FXManager)).GetComponent<FXManager>();
		fx.m_pingRing = s_pingRing;
		fx.m_pingRingReply = s_pingReply;
		fx.m_lastKnownPosition = s_lastKnown;
		BuildHUD();
		Make(tutorial ? "MenuTutorial" : "GUIMenu", null, tutorial ? typeof(MenuTutorial) : typeof(GUIMenu));

		// The chart camera sits 1000 units up and is pitched 90 degrees to look straight down.
		// CameraMove keeps this height while it follows the sub.
		Camera chartCam = Cam("Main Camera", null, new Vector3(0, 1000, 0), typeof(CameraMove), typeof(CameraSelect));
		chartCam.tag = "MainCamera";
		chartCam.transform.eulerAngles = new Vector3(90, 0, 0);
		chartCam.orthographic = true;
		// An orthographic size of 1000 shows 1000 units above and below the centre of the view.
		chartCam.orthographicSize = 1000;
	}

	/// <summary>
	/// A challenge's convoy stands in its level: n + 1 transports and n escorts ahead of the sub, heading
	/// toward it.
	/// </summary>
	static void PlaceConvoy(int n)
	{
		// The root stands 2500 along +Z and is turned 180 degrees, so local +Z points back toward
		// the world origin.
		Transform root = Make("Convoy", null).transform;
		root.position = new Vector3(0, 0, 2500);
		root.eulerAngles = new Vector3(0, 180, 0);
		// Worked example, n = 2: slots 0 to 2 are transports at local x -600, -300 and 0, and
		// slots 3 to 4 are escorts at x 300 and 600, placed 600 behind along local -Z.
		for (int i = 0; i <= 2 * n; i++)
		{
			bool transport = i <= n;
			// i % 2 only uses entries 0 and 1 of each array: transports go Freighter, Tanker,
			// Freighter, and escorts in slots 3 and 4 are Destroyer, then Corvette.
			Transform ship = ((GameObject)UnityEngine.Object.Instantiate((transport ? s_transports : s_escorts)[i % 2])).transform;
			ship.parent = root;
			ship.localPosition = new Vector3((i - n) * 300, 0, transport ? 0 : -600);
			ship.localEulerAngles = Vector3.zero;
			ship.localScale = 2f * Vector3.one;
			// Each ship is named by its slot, so names follow slot order across transports and
			// escorts.
			ship.GetComponent<ShipInfo>().Name = s_names[i];
		}
	}

	static void BuildHUD()
	{
		// GUI2D, GUIShipInfo and GUIDebug share this one root object.
		Transform hud = Make("GUI2D", null, typeof(GUI2D), typeof(GUIShipInfo), typeof(GUIDebug)).transform;
		GUI2D gui = hud.GetComponent<GUI2D>();
		gui.m_periscopeUpTimer = Timer("PeriscopeUpTimer", hud);
		gui.m_periscopeDownTimer = Timer("PeriscopeDownTimer", hud);
		gui.m_ZoomText = Text("ZoomText", hud);
		gui.m_timeScaleText = Text("TimeScaleText", hud);
		// Cam adds the Camera, and the next line makes it orthographic.
		gui.m_GUIcamNoZoom = Cam("GUICamNoZoom", hud, Vector3.zero).gameObject;
		gui.m_GUIcamNoZoom.GetComponent<Camera>().orthographic = true;
		gui.m_scopeButton = Make("ScopeButton", hud);
		gui.m_deckGunButton = Make("DeckGunButton", hud);
		gui.m_rudderIndicator = Make("RudderIndicator", hud).transform;
		Transform info = Make("Info", Make("ShipInfoCard", hud).transform).transform;
		// One text mesh per info field, named after the field.
		foreach (string field in new[] { "Name", "Class", "Displacement", "Speed", "Heading", "Range", "Bearing" })
			Text(field, info);
		Transform bar = Make("TorpedoSolutionBar", hud).transform;
		Sliced("Bar", bar, 200, 20);
		Text("Text", bar);
		Transform marker = Make("HUDShipMarkerMesh", Make("HUDShipMarker", hud, typeof(HUDShipMarker)).transform).transform;
		// Marker meshes are named "1" to "3".
		for (int i = 1; i <= 3; i++)
			Mesh(i.ToString(), marker);
		Text("TextMesh", marker);
		Transform clock = Make("Clock", hud, typeof(Clock)).transform;
		Make("Minutes", clock);
		Make("Seconds", clock);
		Text("Time", clock);
		// The LED starts out flashing.
		Sliced("LED", hud, 16, 16).gameObject.AddComponent<LEDController>().m_State = LEDController.LEDState.Flashing;
	}

	static void BuildPatrol()
	{
		Common(GameState.e_GameState.PatrolMap);
		GUIPatrol gui = Make("GUIPatrol", null, typeof(GUIPatrol)).GetComponent<GUIPatrol>();
		gui.m_resupplyMarker = s_resupplyMarker;
		gui.m_ConvoySpotMarker = s_spotMarker;
		// the map lies in the XY plane, seen from -Z; the patrol starts at home base
		Vector3 home = new Vector3(-400, -300, 0);
		// The sub icon and the home base marker both start at home.
		Make("PatrolSubIcon", null, typeof(PatrolSubIcon)).transform.position = home;
		Make("HomeBaseMarker", null).transform.position = home;
		Make("DestinationMarker", null);
		Make("InitialDestination", null).transform.position = new Vector3(-200, -150, 0);
		// The map camera sits 10 units toward -Z from home, facing the XY map with a half-height
		// of 300.
		Camera map = Cam("MapCamera", null, home + new Vector3(0, 0, -10), typeof(PatrolCameraMove));
		map.orthographic = true;
		map.orthographicSize = 300;
		Make("Sun", null, typeof(Light));
		foreach (string t in new[] { "TimeText", "FuelText", "FuelPercent", "FuelTextShadow", "FuelPercentShadow", "AmmoText" })
			Text(t, null);
		Sliced("FuelBar", null, 200, 20);
		Transform points = Make("ResupplyPoints", null).transform;
		// Ten points on an ellipse with radii 400 and 300, spaced 0.6 radians apart: point 0 is at
		// (400, 0) and point 5 at about (-396, 42).
		for (int i = 0; i < 10; i++)
			Make("Point" + i, points).transform.position = new Vector3(400 * Mathf.Cos(i * 0.6f), 300 * Mathf.Sin(i * 0.6f), 0);
		// The box is centred on the origin, spanning x from -600 to 600 and y from -450 to 450, so
		// it holds every resupply point.
		Make("PatrolBounds", null, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(1200, 900, 10);
		Make("MenuPatrol", null, typeof(MenuPatrol));
	}

	// ---- parts ----

	static GameObject Ship(string type, Role role, int level, float speed, float health, int tons, float length, Type[] types)
	{
		// ShipInfo, Pathing and LODSwitcher go on every ship; the role-specific components are
		// added after them.
		GameObject ship = Prefab(type, typeof(ShipInfo), typeof(Pathing), typeof(LODSwitcher));
		foreach (Type t in types)
			ship.AddComponent(t);
		ShipInfo info = ship.GetComponent<ShipInfo>();
		info.Type = type;
		// Left empty; PlaceConvoy names placed ships by slot, and m_names holds the list of names.
		info.Name = "";
		info.Role = role;
		info.Level = level;
		info.maxSpeed = speed;
		info.maxHealth = health;
		info.Displacement = tons;
		info.Length = length;
		info.m_names = s_names;

		// The collider, the LOD meshes and the bracket corners hang under RollBone, so they pitch
		// and roll with it.
		Transform roll = Make("RollBone", ship.transform, typeof(PitchAndRoll)).transform;
		PitchAndRoll rocking = roll.GetComponent<PitchAndRoll>();
		rocking.m_pitchSpeed = rocking.m_rollSpeed = 0.5f;
		rocking.m_pitchAmount = 1f;
		rocking.m_rollAmount = 2f;
		rocking.m_translateWithWaterMesh = 1f;
		// The box has a square cross-section a quarter of the length: the Liner, at 200, gets 50
		// by 50 by 200.
		Make("CollisionBox", roll, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(length / 4, length / 4, length);
		LODSwitcher lod = ship.GetComponent<LODSwitcher>();
		// The array's order matches m_switchDistances: LOD0 with 100000 and LOD1 with 20.
		lod.m_LODs = new[] { Mesh("LOD0", roll), Mesh("LOD1", roll) };
		lod.m_switchDistances = new[] { 100000, 20 };
		lod.m_LODs[0].SetActive(false);	// saved on the lowest-detail model
		// This matches the active model: LOD1 is on, LOD0 is off.
		lod.m_activeLOD = 1;
		ScaleParticles wake = Make("Wake", ship.transform, typeof(ParticleSystem), typeof(ScaleParticles)).GetComponent<ScaleParticles>();
		wake.GetComponent<ParticleSystem>().emissionRate = 10f;
		wake.m_scaleBySpeed = wake.m_scaleEmissionRate = true;
		ChartBracket bracket = Make("Bracket", ship.transform, typeof(ChartBracket)).GetComponent<ChartBracket>();
		bracket.m_bracketSize = 10f;
		// The bracket frames the hull's footprint: the Freighter, at 120, gets a width of 30.
		bracket.m_width = length / 4;
		bracket.m_length = length;
		for (int i = 0; i < 4; i++)
			Mesh("Corner" + i, bracket.transform);

		// A type pattern on null is false, so these settings only reach ships that were given that
		// component.
		if (ship.GetComponent<ConvoyCargoShip>() is ConvoyCargoShip cargo)
			cargo.m_maxAcceleration = 0.5f;
		// The Tanker and both escorts carry ConvoyArmedShip.
		if (ship.GetComponent<ConvoyArmedShip>() is ConvoyArmedShip armed)
		{
			armed.m_attackDistance = 1000f;
			armed.m_homeInShells = 4;
			armed.m_homeInError = 40f;
		}
		// Only the escorts have PeriscopeDetection.
		if (ship.GetComponent<PeriscopeDetection>() is PeriscopeDetection lookout)
		{
			lookout.m_detectPeriscopeMaxDist = 1200f;
			lookout.m_detectPeriscopeTimeAtMax = 20f;
			lookout.m_detectPeriscopeSubSpeedMultiplier = 3f;
		}
		return ship;
	}

	/// <summary>
	/// A popup prefab as GUIItem reads it: text, background and the named parts; its text starts empty
	/// as a saved scene's would.
	/// </summary>
	static GameObject Popup(string name, Type type, params string[] parts)
	{
		GameObject popup = Prefab(name, type);
		((GUIItem)popup.GetComponent(type)).m_textString = "";
		Text("TextMesh", popup.transform);
		Sliced("BG", popup.transform, 1000, 400);
		// Each named part, such as a button, is a 200 by 60 sliced sprite.
		foreach (string part in parts)
			Sliced(part, popup.transform, 200, 60);
		return popup;
	}

	static RotaryTimer Timer(string name, Transform parent)
	{
		GameObject timer = Make(name, parent, typeof(RotaryTimer));
		Mesh("Disc", timer.transform, typeof(DiscGenerator));
		return timer.GetComponent<RotaryTimer>();
	}

	static Camera Cam(string name, Transform parent, Vector3 position, params Type[] types)
	{
		// The given components go on before the Camera, and the position is relative to the
		// parent.
		GameObject cam = Make(name, parent, types);
		cam.transform.localPosition = position;
		return cam.AddComponent<Camera>();
	}

	static tk2dTextMesh Text(string name, Transform parent)
	{
		return Make(name, parent, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
	}

	static tk2dSlicedSprite Sliced(string name, Transform parent, float width, float height)
	{
		// Text and Sliced return the component, so callers can store it or size it directly.
		tk2dSlicedSprite sprite = Make(name, parent, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
		sprite.dimensions = new Vector2(width, height);
		return sprite;
	}

	/// <summary>
	/// An object drawn with an empty mesh and its own material.
	/// </summary>
	static GameObject Mesh(string name, Transform parent, params Type[] types)
	{
		GameObject go = Make(name, parent, types);
		// Each object gets its own empty mesh and material, so no two objects share either one.
		go.AddComponent<MeshFilter>().sharedMesh = new UnityEngine.Mesh();
		go.AddComponent<MeshRenderer>().material = new Material();
		return go;
	}

	static GameObject Prefab(string name, params Type[] types)
	{
		// Components are added in the order given, after the host makes the prefab object.
		GameObject go = Host.CreatePrefab(name);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// An object at its parent's origin (in the level, or inside a prefab) with these components.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root; the local position is zeroed after
		// parenting so it sits at the parent's origin.
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}
}
