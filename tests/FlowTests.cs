/*
 * Drives levels through Host, which sets keys, axes and buttons, clicks GUI buttons by their
 * labels, and steps frames or runs seconds. After each action, the tests check what the game's
 * singletons expose, such as GameSettings, ScoreCard, the menu and the popup boxes. Each test
 * starts a level with Start, and many fix Random.seed first so that the random draws a level makes
 * are the same on every run. Key taps one key and Text reads a popup's text. Time.timeScale reads
 * 0 while paused and 1 in normal play.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using End = GameSettings.e_MissionEndState;
using Level = GameSettings.e_Difficulty;

/// <summary>
/// Mission end, pause and time scale; the debug overlay; scene helpers; popups; keys and buttons.
/// </summary>
public class FlowTests : World
{
	/// <summary>
	/// Saved progress for the random-mission game type. In the cases below it reads 1 only after an
	/// Easy mission ends either as ConvoyDestroyed or as Disengaged with a ship sunk.
	/// </summary>
	static int Progress { get { return GameSettings.GetProgress(GameSettings.e_GameType.RandomMission); } }

	/// <summary>
	/// One tap: the key is down for a single frame, then released, and two more frames are stepped
	/// before the caller asserts.
	/// </summary>
	static void Key(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Step();
		Host.SetKey(key, false);
		Host.Step(2);
	}

	/// <summary>
	/// FindChild gives null when the popup has no child named TextMesh, and the GetComponent call
	/// on that null then throws a NullReferenceException.
	/// </summary>
	static string Text(Component popup)
	{
		return popup.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().text;
	}

	// ---- Mission end, pause, time scale ----

	[Fact]
	public void SinkingTheConvoy_ShowsTheScores_UnlocksTheNextDifficulty_AndLoadsTheMenu()
	{
		Random.seed = 1;
		Start("RandomMission");
		GameSettings.Difficulty = Level.Easy;
		// Counted before sinking, because the expected number of score-card entries must not
		// depend on ships leaving the list.
		int ships = Convoy.Instance.m_convoyShips.Count;
		// ToArray iterates a copy, so sunk ships leaving m_convoyShips don't disturb the loop;
		// each ship takes its whole maxHealth as damage.
		foreach (ShipInfo ship in Convoy.Instance.m_convoyShips.ToArray())
			ship.ApplyDamage(ship.maxHealth);
		Host.Run(60);

		Assert.True(ScoreCard.IsOpen);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(ships, ScoreCard.Instance.m_shipsSunk.Count);
		Assert.Equal(End.ConvoyDestroyed, GameSettings.Instance.m_endState);
		Assert.Equal(1, Progress);
		// The card had paused the game at 0, so Continue is expected both to load Wrapper and to
		// bring the time scale back to 1.
		Host.ClickGUI("Continue");
		Host.Run(2);
		Assert.Equal("Wrapper", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// The columns are the end state, whether a scored ship is added, the difficulty, whether
	/// scores show, and the expected progress. Disengaged at Easy gives 1 only with a ship sunk.
	/// Quit still shows scores but gives 0, and Sunk shows scores with nothing sunk.
	/// </summary>
	[Theory]
	[InlineData(End.Disengaged, true, Level.Easy, true, 1)]
	[InlineData(End.Disengaged, false, Level.Easy, false, 0)]
	[InlineData(End.Quit, true, Level.Easy, true, 0)]
	[InlineData(End.Sunk, false, Level.Easy, true, 0)]
	[InlineData(End.ConvoyDestroyed, true, Level.Medium, true, 0)]
	public void GameOver_ShowsScoresOnlyWithShipsSunkOrTheSubLost_AndAdvancesOnlyAtTheDifficultyReached(End state, bool shipSunk, Level difficulty, bool scores, int progress)
	{
		Random.seed = 1;
		Start("RandomMission");
		GameSettings.Difficulty = difficulty;
		if (shipSunk)
			ScoreCard.AddShip(new ScoreCard.ScoreShip("Ada", "Freighter", 5000));
		// Ends the mission directly instead of through play; the one-second run after it lets the
		// end take effect before the checks.
		GameSettings.Instance.GameOver(state, 0.5f);
		Host.Run(1);

		Assert.Equal(scores, ScoreCard.IsOpen);
		Assert.Equal(progress, Progress);
		Host.ClickGUI("Continue");
		Host.Run(2);
		Assert.Equal("Wrapper", Application.loadedLevelName);
	}

	[Fact]
	public void TimeScale_DoublesToTheMaximumThenWrapsToOne_HalvesToTheMinimum_AndHoldsWhilePaused()
	{
		Random.seed = 1;
		Start("RandomMission");
		GameObject hud = GameObject.Find("GUI2D");
		// Each press doubles the scale: 1, 2, 4, 8, then m_maxTimeScale, and the next press wraps
		// to 1. This order expects m_maxTimeScale to be the step after 8.
		foreach (float scale in new[] { 2f, 4f, 8f, GameSettings.m_maxTimeScale, 1f })
		{
			hud.SendMessage("TimeScaleButtonPressed");
			Assert.Equal(scale, Time.timeScale);
		}
		// Going down from 1 gives 0.5, then m_minTimeScale, and a third press stays there. The
		// label check reads 0.25X, so the minimum is 0.25 here.
		foreach (float scale in new[] { 0.5f, GameSettings.m_minTimeScale, GameSettings.m_minTimeScale })
		{
			hud.SendMessage("TimeScaleDownButtonPressed");
			Assert.Equal(scale, Time.timeScale);
		}
		Assert.Equal("0.25X", GUI2D.Instance.m_timeScaleText.text);

		// With the menu open the game sits at 0, and a time-scale press must not change that.
		// Resume is expected to restore the 0.25 set before.
		hud.SendMessage("MenuButtonPressed");
		hud.SendMessage("TimeScaleButtonPressed");
		Assert.True(Menu.IsOpen());
		Assert.Equal(0f, Time.timeScale);
		Host.ClickGUI("Resume");
		Host.Step(2);
		Assert.False(Menu.IsOpen());
		Assert.Equal(0.25f, Time.timeScale);
	}

	/// <summary>
	/// Either an escort moved 500 to the sub's side or flooding damage hides Disengage. With
	/// neither, clicking it ends the mission as Disengaged and loads Wrapper.
	/// </summary>
	[Theory]
	[InlineData(false, false, true)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	public void Menu_OffersDisengageOnlyOutOfEscortSonarRangeAndNotFlooding(bool escortNear, bool flooding, bool offered)
	{
		Start("Challenge1");
		if (escortNear)
			Convoy.Instance.m_convoyDestroyers[0].transform.position = SubMovement.Position + new Vector3(500, 0, 0);
		if (flooding)
			SubDamage.Instance.DamageLocation(SubDamage.e_Location.flooding);
		GUI2D.Instance.MenuButtonPressed();

		// FindChild gives null when no child bears the name, so the button's absence means the
		// option is not offered.
		Assert.Equal(offered, GUIMenu.Instance.transform.FindChild("Disengage") != null);
		if (!offered)
			return;
		Host.ClickGUI("Disengage");
		Host.Run(2);
		Assert.Equal(End.Disengaged, GameSettings.Instance.m_endState);
		Assert.Equal("Wrapper", Application.loadedLevelName);
	}

	[Fact]
	public void Quit_AsksFirst_EscapeAnswersNoAndTheMenuReturns_ReturnAnswersYesAndAbandons()
	{
		Random.seed = 1;
		Start("RandomMission");
		Key(KeyCode.Escape);
		Host.ClickGUI("Quit");
		Host.Run(0.5f);
		// Choosing Quit swaps the menu for the confirmation box.
		Assert.True(GUIYesNoBox.IsOpen);
		Assert.False(Menu.IsOpen());

		// Escape on the confirmation answers no and brings the menu back in its Main mode. On the
		// second try, Return answers yes and the mission ends as Quit.
		Key(KeyCode.Escape);
		Assert.True(Menu.IsOpen());
		Assert.Equal(GUIMenu.Mode.Main, GUIMenu.Instance.m_mode);
		Host.ClickGUI("Quit");
		Host.Run(0.5f);
		Key(KeyCode.Return);
		Host.Run(2);
		Assert.Equal(End.Quit, GameSettings.Instance.m_endState);
		Assert.Equal("Wrapper", Application.loadedLevelName);
	}

	// ---- Debug overlay ----

	[Fact]
	public void DebugOverlay_ReadsTheFrameTime_AndItsButtonsDamageTheSubToggleGodModeAndParticles()
	{
		Random.seed = 2;
		Start("RandomMission");
		GameSettings.Instance.m_displayDebug = true;
		ShipInfo sub = GameObject.Find("Sub").GetComponent<ShipInfo>();
		ParticleSystem wake = Convoy.Instance.m_convoyShips[0].transform.FindChild("Wake").particleSystem;
		Host.Run(2);
		// the overlay's lines as it draws them (the stand-in's GUI.Label keeps nothing)
		ICollection items = (ICollection)typeof(GUIDebug).GetField("m_DebugItems", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// The two expected lines agree with each other: 20 ms a frame is 1000 / 20 = 50 frames a
		// second.
		Assert.Contains("Frame Time:  20 mSec", items.Cast<string>());
		Assert.Contains("FPS: 50", items.Cast<string>());
		Assert.True(wake.enableEmission);

		// Each Random Damage Sub click is expected to take 25 health. Once God Mode is on, a
		// second click must leave health at maxHealth − 25.
		Host.ClickGUI("Random Damage Sub");
		Host.Step();
		Assert.Equal(sub.maxHealth - 25, sub.Health);
		Host.ClickGUI("Turn On God Mode");
		Host.Step();
		Host.ClickGUI("Random Damage Sub");
		Host.Step();
		Assert.Equal(sub.maxHealth - 25, sub.Health);
		Host.ClickGUI("Toggle Particles");
		Host.Run(1.1f);
		Assert.False(wake.enableEmission);
		// Location Damage is clicked before Damage flooding. Flooding must then be in some state
		// other than Undamaged.
		Host.ClickGUI("Location Damage");
		Host.Step();
		Host.ClickGUI("Damage flooding");
		Host.Step();
		Assert.NotEqual(SubDamage.e_DamageState.Undamaged, SubDamage.Instance.GetDamageState(SubDamage.e_Location.flooding));
	}

	/// <summary>
	/// RandomMission with the overlay hidden, and Challenge1 with it shown, must both leave
	/// m_godMode false after the God Mode click.
	/// </summary>
	[Theory]
	[InlineData("RandomMission", false)]
	[InlineData("Challenge1", true)]
	public void DebugOverlay_ButtonsDoNothingWhenHiddenOrInAChallenge(string level, bool display)
	{
		Start(level);
		GameSettings.Instance.m_displayDebug = display;
		Host.ClickGUI("Turn On God Mode");
		Host.Step();
		Assert.False(GameSettings.Instance.m_godMode);
	}

	// ---- Scene helpers ----

	[Fact]
	public void SceneHelpers_RockAndSwitchShipModels_ScaleWakes_TintTheSub_FaceTheCamera_FlashLEDs()
	{
		Start("Challenge1");
		PosterToCamera poster = Object.FindObjectOfType<PosterToCamera>();
		LEDController led = Object.FindObjectOfType<LEDController>();
		LEDController steady = new GameObject("SteadyLED").AddComponent<tk2dSlicedSprite>().gameObject.AddComponent<LEDController>();
		steady.m_State = LEDController.LEDState.On;
		// thresholds that put a ship seen at convoy range on its far model
		foreach (ShipInfo s in Convoy.Instance.m_convoyShips)
			s.GetComponent<LODSwitcher>().m_switchDistances = new[] { 100000, 1000 };
		Host.Run(3);

		// The level is expected to hold exactly one PrefabManager, to be in the ConvoyEncounter
		// state and to have a pool.
		Assert.Single(Object.FindObjectsOfType(typeof(PrefabManager)));
		Assert.Equal(GameState.e_GameState.ConvoyEncounter, GameState.State);
		Assert.NotNull(PoolMgr.Pool);
		ShipInfo ship = Convoy.Instance.m_convoyShips.First(s => s.Visible);
		Transform roll = ship.transform.FindChild("RollBone");
		Object.Instantiate(ship.transform.FindChild("Wake").gameObject);	// a wake with no ship of its own
		Vector3 rocking = roll.localEulerAngles;
		// With the thresholds set above, the visible ship and a hidden one must both show only
		// their second model: LOD 0 inactive and LOD 1 active.
		Assert.Equal(new[] { false, true }, ship.GetComponent<LODSwitcher>().m_LODs.Select(lod => lod.activeSelf));
		Assert.Equal(new[] { false, true }, Convoy.Instance.m_convoyShips.First(s => !s.Visible).GetComponent<LODSwitcher>().m_LODs.Select(lod => lod.activeSelf));
		float rate = ship.transform.FindChild("Wake").particleSystem.emissionRate;
		// Emission follows speed. For example, a ship at 8 of 16 knots would emit 10 × 8 / 16 = 5.
		Assert.Equal(10f * ship.Speed / ship.maxSpeed, rate, 3);
		Assert.True(SubMovement.Instance.transform.FindChild("Hull").renderer.material.color.r < 1f);
		// Vector3's == here is approximate (squared difference under 1e-10), so small float error
		// still passes.
		Assert.True(poster.transform.forward == -CameraSelect.m_currentCamera.transform.forward);
		tk2dSlicedSprite light = led.GetComponent<tk2dSlicedSprite>();
		string sprite = light.CurrentSprite.name;
		Host.Run(0.5f);
		// Half a second later the flashing LED must show the other of LEDGreenOn and LEDGreenOff.
		// The one set On must stay LEDGreenOn.
		Assert.Equal(sprite == "LEDGreenOn" ? "LEDGreenOff" : "LEDGreenOn", light.CurrentSprite.name);
		Assert.Equal("LEDGreenOn", steady.GetComponent<tk2dSlicedSprite>().CurrentSprite.name);
		Renderer chart = GameObject.Find("Chart").GetComponent<Renderer>();
		Assert.False(chart.enabled);

		// After Switch View the chart, off before, must be on, and the poster must face the newly
		// current camera.
		Press("Switch View");
		Host.Run(0.5f);
		Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
		Assert.NotEqual(rocking, roll.localEulerAngles);
		PitchAndRoll still = roll.GetComponent<PitchAndRoll>();
		// With pitch and roll set to zero, one step must bring the bone's world rotation back to
		// its parent's.
		still.m_pitchAmount = still.m_rollAmount = 0;
		Host.Step();
		Assert.True(roll.rotation == roll.parent.rotation);	// the rocking undone leaves no drift
		Assert.True(chart.enabled);
		Assert.True(poster.transform.forward == -CameraSelect.m_currentCamera.transform.forward);
	}

	// ---- Popups ----

	[Fact]
	public void InfoBox_TypesItsText_ThenWaitsForOK()
	{
		Start("Wrapper");
		GUIInfoBox box = GUIInfoBox.Instance;
		// After 0.25 s only part of the text is typed: it starts with the colour code and "All"
		// but is not yet whole. After 3 s more, the full text with its closing code is shown.
		box.StartCoroutine(box.Display("All hands to diving stations"));
		Host.Run(0.25f);
		Assert.StartsWith("^cFFFFAll", Text(box));
		Assert.NotEqual("^cFFFFAll hands to diving stations^cFFF0", Text(box));

		Host.Run(3);
		Assert.Equal("^cFFFFAll hands to diving stations^cFFF0", Text(box));
		Assert.True(GUIInfoBox.IsOpen);
		// OK closes the box at once. Half a second later the object is gone, which box == null
		// detects for a destroyed object.
		box.gameObject.SendMessage("OKButtonPressed");
		Host.Step();
		Assert.False(GUIInfoBox.IsOpen);
		Host.Run(0.5f);
		Assert.True(box == null);

		// Instance is read again because the first box was destroyed.
		box = GUIInfoBox.Instance;
		box.Show("Saving High Score...\nPlease wait", false);	// no OK button: its own background is shown
		Host.Run(3);
		// Without an OK button, the BG sprite is expected to take the size of BGNoButton.
		Assert.Equal(box.transform.FindChild("BG").GetComponent<tk2dSlicedSprite>().dimensions, box.transform.FindChild("BGNoButton").GetComponent<tk2dSlicedSprite>().dimensions);
	}

	[Fact]
	public void ProgressBar_FollowsItsValue_AndClosesAfterCompletingEvenWhilePaused()
	{
		Start("Wrapper");
		float value = 0f;
		GUIProgressBar bar = GUIProgressBar.Instance;
		tk2dSlicedSprite fill = bar.transform.FindChild("ProgressBar/Bar").GetComponent<tk2dSlicedSprite>();
		// The lambda reads the local value on each call, so later assignments to value move the
		// bar.
		bar.StartCoroutine(bar.Display("Repairing...", "Repaired", () => value));
		value = 0.5f;
		Host.Run(1);
		// The fill width is value × 400: 0.5 gives 200 and 1 gives 400.
		Assert.Equal(200f, fill.dimensions.x);
		Assert.Contains("Repairing...", Text(bar));

		// With the game paused at 0, the bar must still fill, show the done text, and close a
		// second after completing.
		GameSettings.Instance.Pause();
		value = 1f;
		Host.Run(1);
		Assert.Equal(400f, fill.dimensions.x);
		Assert.Equal("Repaired", Text(bar));
		Host.Run(1);
		Assert.True(bar == null);
	}

	// ---- Keys and buttons ----

	[Fact]
	public void F1_ShowsTheControlsWhilePaused_AndReturnClosesThemAndResumes()
	{
		Random.seed = 1;
		Start("RandomMission");
		// F1 is expected to open the controls text in the info box and pause at 0. Return closes
		// it and resumes at 1.
		Key(KeyCode.F1);
		Host.Run(1);
		Assert.True(GUIInfoBox.IsOpen);
		Assert.StartsWith("^cFFFFDefault Keyboard controls", Text(GUIInfoBox.Instance));
		Assert.Equal(0f, Time.timeScale);

		Key(KeyCode.Return);
		Assert.False(GUIInfoBox.IsOpen);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// One frame on the Time Scale axis must double m_timeScale to 2 in RandomMission and Tutorial.
	/// In Patrol and Wrapper it must stay 1, with no exception logged.
	/// </summary>
	[Theory]
	[InlineData("RandomMission", 2f)]
	[InlineData("Tutorial", 2f)]
	[InlineData("Patrol", 1f)]
	[InlineData("Wrapper", 1f)]
	public void TimeScaleKey_ActsOnlyInAnEncounter(string level, float scale)
	{
		Random.seed = 1;
		Start(level);
		Host.SetAxis("Time Scale", 1f);
		Host.Step();
		Host.SetAxis("Time Scale", 0f);
		Host.Step();
		Assert.Equal(scale, GameSettings.Instance.m_timeScale);
		Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
	}

	/// <summary>
	/// Holding for 0.2 s fires one torpedo, and holding for 1 s fires three. A long press must fire
	/// the spread alone, not a single plus the spread, which would be four.
	/// </summary>
	[Theory]
	[InlineData(0.2f, 1)]
	[InlineData(1f, 3)]
	public void FireTorpedo_ShortPressFiresOne_LongPressFiresOnlyASpread(float held, int fired)
	{
		Start("Challenge1");
		int torpedoes = SubWeapons.Instance.m_torpedoCount;
		Host.SetButton("Fire Torpedo", true);
		Host.Run(held);
		Host.SetButton("Fire Torpedo", false);
		Host.Step(3);
		Assert.Equal(torpedoes - fired, SubWeapons.Instance.m_torpedoCount);
	}

	/// <summary>
	/// The info box opened second is on top, so the first key closes only it. The second key
	/// answers the query: Return or Space gives true, Escape false.
	/// </summary>
	[Theory]
	[InlineData(KeyCode.Return, true)]
	[InlineData(KeyCode.Space, true)]
	[InlineData(KeyCode.Escape, false)]
	public void ReturnAndSpaceAnswerYes_EscapeNo_AndOnlyTheInfoBoxOnTopCloses(KeyCode key, bool yes)
	{
		Start("Wrapper");
		GUIYesNoBox query = GUIYesNoBox.Instance;
		query.StartCoroutine(query.QueryUser("Sure?"));
		GUIInfoBox.Instance.StartCoroutine(GUIInfoBox.Instance.Display("Note"));
		Host.Run(1);

		Key(key);
		Assert.False(GUIInfoBox.IsOpen);
		Assert.True(GUIYesNoBox.IsOpen);
		Key(key);
		Assert.False(GUIYesNoBox.IsOpen);
		Assert.Equal(yes, query.m_response);
	}

	/// <summary>
	/// Return accepts the start value Kaleun and Escape gives null. Space is typed into the field,
	/// so the box stays open and the response stays null.
	/// </summary>
	[Theory]
	[InlineData(KeyCode.Return, "Kaleun")]
	[InlineData(KeyCode.Escape, null)]
	[InlineData(KeyCode.Space, null)]
	public void TextInput_ShowsItsLabelAndStartValue_ReturnTakesTheText_EscapeCancels_SpaceIsTyped(KeyCode key, string answer)
	{
		Start("Wrapper");
		GUITextInput input = GUITextInput.Instance;
		input.StartCoroutine(input.GetUserString("Enter your name:", "Kaleun"));
		Host.Step();
		Assert.Equal("Enter your name:", input.transform.FindChild("Label").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("Kaleun", input.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text);

		Key(key);
		Assert.Equal(key == KeyCode.Space, GUITextInput.IsOpen);
		Assert.Equal(answer, input.m_response);
	}
}
