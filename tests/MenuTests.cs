/*
 * Drives the main menu level through the test host and checks what each action leaves behind. Each
 * test starts the level, clicks captions or presses keys, steps frames, and then asserts on the
 * menu items, the saved data, the purchase state, or the games and boards the stats server
 * recorded. Click, Key and Items are shared by the tests, so a click always gets two frames and a
 * key press half a second before anything is read. Ownership and progress are granted before Play
 * is clicked because the submenus read them when they open. The last tests reach the high-score
 * post through AskToPost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StatsServerStandIn;
using UnityEngine;
using Xunit;
using Kind = GameSettings.e_GameType;
using Diff = GameSettings.e_Difficulty;

/// <summary>
/// The main menu ("Wrapper" level): its modes, the challenges, the store, settings and saves, and the game
/// stats and high scores posted to the stats server stand-in.
/// </summary>
public class MenuTests : World
{
	/// <summary>
	/// White as a hex code. The result and stats texts put it in front of each value, so every
	/// expected substring below starts with it.
	/// </summary>
	static readonly string W = Colors.ColorToHex(Color.white);
	/// <summary>
	/// The Play submenu's captions in order. Tests compare against it after Escape or after the
	/// store closes to show they landed back on this submenu.
	/// </summary>
	const string PlayItems = "Random Mission,War Patrol,Challenges,High Scores,Store,Back";

	/// <summary>
	/// Clicks a GUI caption and steps two frames so the menu has built its next items before
	/// Items() reads them.
	/// </summary>
	static void Click(string caption)
	{
		Host.ClickGUI(caption);
		Host.Step(2);
	}

	/// <summary>
	/// Presses and releases a key within one frame, then runs half a second so that whatever the
	/// key starts, such as closing a box or leaving the store, has finished.
	/// </summary>
	static void Key(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Step();
		Host.SetKey(key, false);
		Host.Run(0.5f);
	}

	/// <summary>The main menu's item captions, top down.</summary>
	static string Items()
	{
		List<string> names = new List<string>();
		// The transform's child order gives the top-down order, so the joined names can be
		// compared directly with comma lists such as PlayItems.
		foreach (Transform t in MenuWrapper.Instance.transform)
			names.Add(t.name);
		return string.Join(",", names);
	}

	/// <summary>
	/// Returns the alpha of the button's UnlockedText mesh. Tests expect 1 for an owned product and
	/// 0 otherwise, so this value stands in the assertions for the button's ownership display.
	/// </summary>
	static float Unlocked(PurchaseButton button)
	{
		return button.transform.FindChild("UnlockedText").GetComponent<tk2dTextMesh>().color.a;
	}

	/// <summary>
	/// Reads the text of the challenge browser's title mesh, which names the challenge currently
	/// shown.
	/// </summary>
	static string Title()
	{
		return ChallengeMenu.Instance.transform.FindChild("UI/Text/TitleText").GetComponent<tk2dTextMesh>().text;
	}

	// ---- main menu ----

	[Theory]
	[InlineData("Random Mission")]
	[InlineData("War Patrol")]
	public void MainMenu_IsTheStart_AndAModeNotBoughtOpensTheStore(string mode)
	{
		Start("Wrapper");
		// The top menu has only three items, and Play replaces them with the submenu in PlayItems.
		Assert.Equal("Play,Tutorial,Settings", Items());
		Click("Play");
		Assert.Equal(PlayItems, Items());
		// Nothing is marked owned, so picking either paid mode closes the menu and shows the
		// purchase screen instead of a difficulty list.
		Click(mode);
		Assert.False(Menu.IsOpen());
		Assert.True(GUIPurchasing.Instance.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(0, "Easy,Back")]
	[InlineData(1, "Easy,Medium,Back")]
	[InlineData(6, "Easy,Medium,Hard,Sim,Custom,Back")]
	public void MainMenu_BoughtMode_ListsTheDifficultiesUnlocked(int advances, string items)
	{
		Start("Wrapper");
		// War Patrol must be owned here; otherwise the click would go to the store, as in the test
		// above.
		UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.WAR_PATROL);
		// Each advance of patrol progress opens more difficulties: none gives Easy only, one adds
		// Medium, and six show all five with Custom.
		for (int i = 0; i < advances; i++)
			GameSettings.AdvanceProgress(Kind.Patrol);
		Click("Play");
		Click("War Patrol");
		Assert.Equal(items, Items());
		// Escape from the difficulty list goes back one level to the Play submenu, not to the top
		// menu.
		Key(KeyCode.Escape);
		Assert.Equal(PlayItems, Items());
	}

	/// <summary>Old saves carry a zig-zag on and normal speeds; patched, they are the custom settings.</summary>
	[Theory]
	[InlineData("Easy", true, false, true, 2f)]
	[InlineData("Hard", true, true, true, 2f)]
	[InlineData("Sim", false, true, false, 2f)]
	[InlineData("Custom", true, true, true, 1f)]
	public void MainMenu_LaunchesARandomMission_WithTheDifficultyApplied(string difficulty, bool targeting, bool zigZag, bool sonar, float speeds)
	{
		// The seed is fixed so the same random mission is built on every run.
		UnityEngine.Random.seed = 3;
		Host.PersistentDataPath = DataPath;
		// These two keys are written into the save folder before the level starts, so the menu's
		// first load finds them. The Custom row expects zig-zag on and a multiplier of 1, while
		// the others expect 2.
		ES2.Save(true, "ConvoyZigZag");
		ES2.Save(false, "DoubleSpeeds");
		Start("Wrapper");
		UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.RANDOM_MISSION);
		// All difficulties are unlocked so that each difficulty caption exists in the list.
		GameSettings.UnlockAllDifficulties();
		Click("Play");
		Click("Random Mission");
		Click(difficulty);
		// 1.2 seconds lets the level load finish before loadedLevelName and the settings are read.
		Host.Run(1.2f);
		GameSettings s = GameSettings.Instance;
		Assert.Equal("RandomMission", Application.loadedLevelName);
		Assert.Equal(difficulty, GameSettings.Difficulty.ToString());
		// The four values are compared as one array so a failure shows all of them together.
		Assert.Equal(new object[] { targeting, zigZag, sonar, speeds },
			new object[] { s.m_computerTargeting, s.m_convoyZigZag, s.m_visibleSonar, GameSettings.m_globalSpeedMultiplier });
	}

	// ---- challenges ----

	[Fact]
	public void Challenges_BrowseTheUnlocked_PickADifficulty_Launch()
	{
		Start("Wrapper");
		// Only the second challenge is bought, so the browser has two entries and the second is
		// the last.
		UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.CHALLENGE_02);
		Click("Play");
		Click("Challenges");
		Assert.True(ChallengeMenu.IsOpen);
		Assert.Equal("Challenge 1: Ada", Title());
		// Holding the axis right for 0.15 s and then releasing it moves exactly one entry.
		Host.SetAxis("Menu Left/Right", 1f);
		Host.Run(0.15f);
		Host.SetAxis("Menu Left/Right", 0f);
		Host.Step();
		Assert.Equal("Challenge 2: Bree", Title());
		Transform ui = ChallengeMenu.Instance.transform.FindChild("UI");
		// On the last unlocked entry the Next button is hidden while Back stays shown.
		Assert.False(ui.FindChild("Buttons/NextButton").gameObject.activeSelf);
		Assert.True(ui.FindChild("Buttons/BackButton").gameObject.activeSelf);

		// Select opens the difficulty list. With no progress only button 0 is active, and its best
		// time shows the empty placeholder.
		Press("Select");
		Assert.True(ChallengeMenu.DifficultySelectOpen);
		Assert.True(ui.FindChild("Difficulty/Buttons/0").gameObject.activeSelf);
		Assert.False(ui.FindChild("Difficulty/Buttons/1").gameObject.activeSelf);
		Assert.Equal("--:--:--.--", ui.FindChild("Difficulty/BestTimes/0").GetComponent<tk2dTextMesh>().text);

		// Calls the Easy button's handler by message instead of clicking it.
		ChallengeMenu.Instance.gameObject.SendMessage("PlayChallengeEasyClicked");
		Host.Run(1.2f);
		Assert.Equal("Challenge02", Application.loadedLevelName);
		// The challenge index counts from 1 here: the second challenge loads Challenge02 and
		// reports index 2.
		Assert.Equal(2, GameSettings.GetChallenge().index);
		Assert.Equal(Diff.Easy, GameSettings.Difficulty);
	}

	[Theory]
	[InlineData(false, false, "1")]
	[InlineData(true, false, "1,2")]
	[InlineData(false, true, "1,3")]
	[InlineData(true, true, "1,2,3")]
	public void Challenges_TheSecondAndThirdOnlyWhenBought(bool second, bool third, string unlocked)
	{
		Start("Wrapper");
		if (second)
			UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.CHALLENGE_02);
		if (third)
			UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.CHALLENGE_03);
		Click("Play");
		Click("Challenges");
		Assert.Equal(unlocked, string.Join(",", ChallengeMenu.Instance.m_unlockedChallenges.Select(c => c.index)));
	}

	[Fact]
	public void Challenges_DifficultyShowsTheBestTimeSaved_UpToTheProgress()
	{
		Start("Wrapper");
		// Selects the first challenge on Medium so SaveLocalChallengeScore files the time under
		// that pair.
		GameSettings.SetChallenge(ChallengeMenu.Instance.m_allChallenges[0]);
		GameSettings.Difficulty = Diff.Medium;
		Highscores.SaveLocalChallengeScore(75.5f);
		// One advance of challenge progress opens Medium (button 1) but not Hard (button 2).
		GameSettings.AdvanceProgress(Kind.Challenge, 1);
		Click("Play");
		Click("Challenges");
		Press("Select");
		Transform d = ChallengeMenu.Instance.transform.FindChild("UI/Difficulty");
		Assert.Equal(Clock.TimeToString(75.5f, true), d.FindChild("BestTimes/1").GetComponent<tk2dTextMesh>().text);
		Assert.True(d.FindChild("Buttons/1").gameObject.activeSelf);
		Assert.False(d.FindChild("Buttons/2").gameObject.activeSelf);
	}

	[Theory]
	[InlineData(0f, 100f, true)]
	[InlineData(120f, 100f, true)]
	[InlineData(90f, 100f, false)]
	[InlineData(100f, 100f, false)]
	public void Challenges_ResultText_NewBestOnlyWhenFaster(float best, float time, bool newBest)
	{
		Start("Wrapper");
		Challenge challenge = ChallengeMenu.Instance.m_allChallenges[0];
		GameSettings.SetChallenge(challenge);
		if (best > 0f)
			Highscores.SaveLocalChallengeScore(best);
		string text = challenge.GetResultsString(time);
		// The difficulty is Medium on a fresh start, which is why the text expects "on Medium".
		Assert.Contains("Completion time: " + W + Clock.TimeToString(time, true), text);
		Assert.Equal(newBest, text.Contains("new best time on Medium"));
		Assert.Equal(newBest && best > 0f, text.Contains("beating your previous best time of " + Clock.TimeToString(best, true)));
		// Saving the time afterwards must keep the lower of the two. For example, saving 100 after
		// a best of 90 leaves 90.
		Highscores.SaveLocalChallengeScore(time);
		Assert.Equal(newBest ? time : best, Highscores.GetChallengeBestTime(1, Diff.Medium));
	}

	// ---- store ----

	[Fact]
	public void Store_ButtonsPerProduct_BuyFailsUnpaid_RestoreReports_EscapeCloses()
	{
		Start("Wrapper");
		Click("Play");
		Click("Store");
		GUIPurchasing store = GUIPurchasing.Instance;
		Assert.True(store.gameObject.activeSelf);
		// The restore button starts hidden, so its handler is reached by message below.
		Assert.False(store.transform.FindChild("Restore").gameObject.activeSelf);
		PurchaseButton[] buttons = { store.m_BuyButtonWarPatrol, store.m_BuyButtonRandomMission, store.m_BuyButtonChallenge2, store.m_BuyButtonChallenge3 };
		// The four buttons, in this order, carry the four product SKUs.
		Assert.Equal(new[] { Purchasing.WAR_PATROL, Purchasing.RANDOM_MISSION, Purchasing.CHALLENGE_02, Purchasing.CHALLENGE_03 }, buttons.Select(b => b.m_SKU));
		Assert.Equal("War Patrol", store.m_BuyButtonWarPatrol.transform.FindChild("TitleText").GetComponent<tk2dTextMesh>().text);
		Assert.All(buttons, b => Assert.Equal(0f, Unlocked(b)));

		// Buying without a payment leaves the result at fail, the SKU unowned and the button's
		// label hidden.
		store.m_BuyButtonWarPatrol.gameObject.SendMessage("PurchaseButtonClicked");
		Host.Step();
		Assert.Equal(Purchasing.e_result.fail, Purchasing.PurchaseResult);
		Assert.False(Purchasing.SKUPurchased(Purchasing.WAR_PATROL));
		Assert.Equal(0f, Unlocked(store.m_BuyButtonWarPatrol));

		Transform info = store.transform.FindChild("InfoBox");
		// Restore shows the info box, which hides itself after about three seconds; that is why
		// the test runs 3.1 s before checking.
		store.gameObject.SendMessage("RestoreButtonClicked");
		Host.Step();
		Assert.True(info.gameObject.activeSelf);
		Assert.Equal("Purchases Restored!", info.FindChild("text").GetComponent<tk2dTextMesh>().text);
		Host.Run(3.1f);
		Assert.False(info.gameObject.activeSelf);

		// Escape returns to the Play submenu, and War Patrol, still unowned, opens the store
		// again.
		Key(KeyCode.Escape);
		Assert.False(store.gameObject.activeSelf);
		Assert.Equal(PlayItems, Items());
		Click("War Patrol");
		Assert.True(store.gameObject.activeSelf);
	}

	[Fact]
	public void Store_AnOwnedProductShowsUnlocked()
	{
		Start("Wrapper");
		UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.CHALLENGE_03);
		Click("Play");
		Click("Store");
		// Only the owned product's label is fully opaque; the other challenge's stays at 0.
		Assert.Equal(1f, Unlocked(GUIPurchasing.Instance.m_BuyButtonChallenge3));
		Assert.Equal(0f, Unlocked(GUIPurchasing.Instance.m_BuyButtonChallenge2));
	}

	/// <summary>The store stand-in is always reachable; its failed connection is handed to Purchasing as the store would.</summary>
	static void StoreUnreachable()
	{
		// Finds the non-public static handler by name and invokes it with a failed connection
		// result, so Purchasing takes its no-connection path. If the name does not match,
		// GetMethod returns null and Invoke throws.
		typeof(Purchasing).GetMethod("OnBillingConnectFinishedAction", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { new UM_BillingConnectionResult(false, "no network") });
	}

	[Fact]
	public void Store_CachedOwnershipSurvivesARestart_OnThisDeviceOnly()
	{
		// Both starts use the same DataPath, so the second start reads what the first wrote.
		Levels.StartAt("Wrapper", DataPath, ServerUrl);
		UM_InAppPurchaseManager.MarkOwnedForTest(Purchasing.WAR_PATROL);
		// One frame after marking the product, so the purchase is handled before the restart.
		Host.Step();

		Levels.StartAt("Wrapper", DataPath, ServerUrl);
		// With the store unreachable, ownership can come only from what was saved, which holds War
		// Patrol and nothing else.
		StoreUnreachable();
		Assert.True(Purchasing.SKUPurchased(Purchasing.WAR_PATROL));
		Assert.False(Purchasing.SKUPurchased(Purchasing.RANDOM_MISSION));

		// Rewrites the file with another device's guid and the same product flag, using the game's
		// encryption setting. Ownership is then refused, so the saved ownership is bound to the
		// device that wrote it.
		using (ES2Writer writer = ES2Writer.Create("ChallengeMissionState", GameSettings.Instance.m_ES2Encrypted))
		{
			writer.Write("another device", "guid");
			writer.Write(true, Purchasing.WAR_PATROL);
			writer.Save(true);
		}
		Assert.False(Purchasing.SKUPurchased(Purchasing.WAR_PATROL));
		Start("Wrapper");	// reconnects, so later tests ask the store again
	}

	// ---- settings and saves ----

	[Fact]
	public void Settings_VolumeSavedAndLoadedOnRestart_WithTheVersionRun()
	{
		Start("Wrapper");
		Click("Settings");
		Assert.Equal("Volume,Factory Reset,Back", Items());
		// One frame of left on the volume row lowers it to 0.9, and releasing stops further steps.
		Host.SetAxis("Menu Left/Right", -1f);
		Host.Step();
		Host.SetAxis("Menu Left/Right", 0f);
		Host.Step();
		Assert.Equal(0.9f, GameSettings.Instance.m_volume, 4);

		// A second start reloads the volume from the save and gives the audio listener the same
		// value.
		Start("Wrapper");
		Assert.Equal(0.9f, GameSettings.Instance.m_volume, 4);
		Assert.Equal(0.9f, AudioListener.volume, 4);
		Assert.Equal("1.6.0", GameInfo.GetLastVersionRun());
	}

	[Fact]
	public void Saves_AnOldPatrolSaveIsPatchedOnce_AndLoads()
	{
		Host.PersistentDataPath = DataPath;
		string p = "patrol/", c = "ConvoyStats1/";
		// Keys are written one per field under the old patrol/, gameStats/ and ConvoyStats1/
		// prefixes. Only the values checked below get distinct numbers; the loops fill every other
		// field so the loader finds each one.
		ES2.Save(2, "UnlockProgress");
		ES2.Save(0.4f, "Volume");
		ES2.Save(true, p + "Saved");
		ES2.Save("Old", p + "Name");
		ES2.Save(DateTime.Now.ToString(), p + "StartTime");
		foreach (string k in new[] { "Difficulty", "EncounterCount", "SubType", "Shells", "Decoys", "EndState", "NextConvoySpotTime" })
			ES2.Save(0, p + k);
		ES2.Save(7, p + "Torpedoes");
		foreach (string k in new[] { "Progress", "Fuel", "TimeToNextEncounter" })
			ES2.Save(50f, p + k);
		ES2.Save(Vector3.one, p + "Position");
		ES2.Save(Vector3.one, p + "Destination");
		foreach (string k in new[] { "ResupplyPoints", "ConvoySpots", "ConvoySpotTimes" })
			ES2.Save(new List<int> { 2 }, p + k);
		ES2.Save(DateTime.Now.ToString(), "gameStats/starttime");
		ES2.Save(3, "gameStats/resupplies");
		ES2.Save(1, "gameStats/convoyCount");
		// The fifteen convoy counters are set to 1, and then torpedoesFired is overwritten with 4
		// so the loaded convoy can be recognised.
		foreach (string k in "index torpedoesFired torpedoesHit spreadsFired shellsFired shellsHit decoysFired subPinged decoyPinged enemyShellsFired enemyShellsHit depthChargesDropped depthChargeDamageTaken collisionDamageTaken endState".Split(' '))
			ES2.Save(1, c + k);
		ES2.Save(4, c + "torpedoesFired");
		ES2.Save(DateTime.Now.ToString(), c + "realStartTime");
		ES2.Save(DateTime.Now.ToString(), c + "realEndTime");
		ES2.Save(0f, c + "gameStartTime");
		ES2.Save(300f, c + "gameDuration");
		ES2.Save(new int[5], c + "shipTypesSunk");
		ES2.Save(new int[5], c + "shipTypesEncountered");

		Start("Wrapper");
		Assert.Equal(0.4f, GameSettings.Instance.m_volume);
		// The old UnlockProgress value of 2 is read back as the random mission's progress.
		Assert.Equal(2, GameSettings.GetProgress(Kind.RandomMission));
		// Init reads the patrol from the patched save.
		Patrol.Instance.Init();
		Assert.Equal("Old", Patrol.Instance.m_name);
		Assert.Equal(7, Patrol.Instance.m_torpedoes);
		Assert.Equal(50f, Patrol.Instance.m_fuel);
		Assert.Equal(3, GameStats.Instance.resupplies);
		Assert.Equal(4, GameStats.Instance.Convoys.Single().torpedoesFired);

		// A volume written again in the old layout after patching is ignored on the next start and
		// 0.4 remains, so the patch runs only once.
		ES2.Save(0.1f, "Volume");
		Start("Wrapper");
		Assert.Equal(0.4f, GameSettings.Instance.m_volume);
	}

	[Theory]
	[InlineData(KeyCode.Return, false)]
	[InlineData(KeyCode.Escape, true)]
	public void Settings_FactoryResetErasesScoresProgressAndName_OnlyWhenConfirmed(KeyCode answer, bool kept)
	{
		Start("Wrapper");
		// Seeds a patrol score, progress, a name and a challenge best time so that erasing each
		// one can be checked.
		ScoreCard.AddShip(new ScoreCard.ScoreShip("Ada", "Freighter", 5000));
		Highscores.SaveLocalPatrolScore();
		GameSettings.AdvanceProgress(Kind.RandomMission);
		GameSettings.AdvanceProgress(Kind.Challenge, 1);
		GameSettings.SaveUserName("Ann");
		Highscores.SaveLocalChallengeScore(75f);
		Click("Settings");
		Click("Factory Reset");
		Assert.True(GUIYesNoBox.IsOpen);
		Key(answer);
		// Patrol scores and their dates are stored per difficulty under keys such as Medium_scores
		// and Medium_dates.
		Assert.Equal(kept, ES2.Exists("Medium_scores"));
		Assert.Equal(kept, ES2.Exists("Medium_dates"));
		Assert.Equal(kept ? 1 : 0, GameSettings.GetProgress(Kind.RandomMission));
		Assert.Equal(kept ? 1 : 0, GameSettings.GetProgress(Kind.Challenge, 1));
		Assert.Equal(kept ? "Ann" : "", GameSettings.LoadUserName());
		Assert.Equal(kept ? 75f : 0f, Highscores.GetChallengeBestTime(0, Diff.Medium));
		// Either answer leaves the Settings submenu showing.
		Assert.Equal("Volume,Factory Reset,Back", Items());
	}

	// ---- game stats and high scores ----

	[Fact]
	public void HighScores_ThePlayListShowsThisDevicesPatrolScores_EscapeClosesBackToTheMenu()
	{
		Start("Wrapper");
		ScoreCard.AddShip(new ScoreCard.ScoreShip("Ada", "Freighter", 5000));
		Highscores.SaveLocalPatrolScore();
		Click("Play");
		Click("High Scores");
		Assert.True(Highscores.IsOpen);
		// The score is looked up among the GUI entries drawn, as a label formatted with N0 (for
		// example 5,000 in an English culture).
		Assert.Contains("label " + 5000.ToString("N0"), Host.GUIDrawn);
		Key(KeyCode.Escape);
		Assert.False(Highscores.IsOpen);
		Assert.Equal(PlayItems, Items());
	}

	[Fact]
	public void GameStats_ConvoysSavedAndLoaded_AndSummarised()
	{
		Start("Wrapper");
		GameStats.Start();
		GameStats.AddConvoy();
		GameStats.currentConvoy.torpedoesFired = 3;
		GameStats.currentConvoy.torpedoesHit = 1;
		// Each Save writes the convoys so far, so the second Save holds both.
		GameStats.Instance.Save();
		GameStats.AddConvoy();
		GameStats.currentConvoy.torpedoesFired = 2;
		GameStats.currentConvoy.shipTypesEncountered[0] = 4;
		GameStats.currentConvoy.shipTypesSunk[0] = 1;
		GameStats.Instance.Save();

		Start("Wrapper");
		// After a restart, Load must bring both convoys back in order.
		GameStats.Instance.Load();
		Assert.Equal(new[] { 3, 2 }, GameStats.Instance.Convoys.Select(x => x.torpedoesFired));
		GameStats.Instance.StartCoroutine(GameStats.Instance.DisplayStats());
		Host.Run(0.5f);
		string text = GUIInfoBox.Instance.m_textString;
		// Totals span both convoys: 1 ship sunk of 4 encountered is 25%, and 1 torpedo hit of 3 +
		// 2 = 5 fired is 20%.
		Assert.Contains("convoys encountered: " + W + "2", text);
		Assert.Contains("ships sunk/encountered: " + W + "1/4 (25%)", text);
		Assert.Contains("torpedoes hit/fired: " + W + "1/5 (20%)", text);
		// Return closes the stats box.
		Key(KeyCode.Return);
		Assert.False(GUIInfoBox.IsOpen);
	}

	/// <summary>
	/// Sets up a finished hard patrol, starts the coroutine that offers to post the score, and
	/// answers yes to its first question. Callers then handle the name box or the failure box that
	/// follows.
	/// </summary>
	static void AskToPost(int score)
	{
		GameSettings.SetGameType(Kind.Patrol);
		GameSettings.Difficulty = Diff.Hard;
		GameStats.Start();
		GameStats.Stop();
		GameStats.Instance.StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(score, 0));
		Host.Run(0.5f);
		Assert.True(GUIYesNoBox.IsOpen);
		Key(KeyCode.Return);
	}

	[Fact]
	public void HighScore_AsksTheNameFirst_PostsGameAndScore_ShowsTheRankReturned()
	{
		Start("Wrapper");
		GameSettings.SaveUserName("Ann");
		// This board starts with one entry of 9000, so a posted 500 should rank second.
		Server.Boards["2/1/0"] = new List<StatsServer.Entry> { new StatsServer.Entry { Name = "Top", Score = 9000, GameID = 1 } };
		int games = Server.Games.Count;
		AskToPost(500);
		tk2dUITextInput field = GUITextInput.Instance.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>();
		Assert.Equal("Ann", field.Text);
		// Nothing is posted while the name box is still open.
		Assert.Equal(games, Server.Games.Count);
		// The saved name is prefilled. Changing it and pressing Return posts the game first and
		// then the score under the new name.
		field.Text = "Bo";
		Key(KeyCode.Return);

		Assert.Equal(games + 1, Server.Games.Count);
		Assert.Equal("1", Server.Games[games]["game_type"]);
		Assert.Equal(((int)Patrol.Instance.m_endState).ToString(), Server.Games[games]["end_state"]);
		StatsServer.Entry entry = Server.Boards["2/1/0"][1];
		// The new entry carries the game's id, which is the game count after posting, games + 1.
		Assert.Equal(new object[] { "Bo", 500, games + 1 }, new object[] { entry.Name, entry.Score, entry.GameID });
		// The rank the server returns is kept, the high scores open, and the typed name replaces
		// the saved one.
		Assert.Equal(2, GameStats.Instance.m_rank);
		Assert.True(Highscores.IsOpen);
		Assert.Equal("Bo", GameSettings.LoadUserName());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HighScore_NotPosted_WhenTheServerIsUnreachableOrTheNameCancelled(bool offline)
	{
		Start("Wrapper");
		if (offline)
		{
			// A server started and stopped at once leaves a URL with nothing behind it.
			StatsServer gone = new StatsServer();
			Database.Instance.m_serverURL = gone.Start(0);
			gone.Stop();
		}
		int games = Server.Games.Count;
		AskToPost(500);
		// Offline, Return answers the name box and the post then fails with the "Could not
		// connect" box. Online, Escape cancels the name box.
		Key(offline ? KeyCode.Return : KeyCode.Escape);
		// Either way no game reaches the server and the high scores stay closed.
		Assert.Equal(games, Server.Games.Count);
		Assert.False(Highscores.IsOpen);
		Assert.Equal(offline, GUIInfoBox.IsOpen && GUIInfoBox.Instance.m_textString.StartsWith("Could not connect"));
	}
}
