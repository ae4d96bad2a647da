/*
 * Keeps one persistent settings object that holds player options, difficulty-driven gameplay
 * toggles and quality values derived from the platform, and exposes most of them through static
 * accessors that go through the lazily found Instance. It also runs the end of a mission: a direct
 * or delayed GameOver call sets the end state, updates unlock progress and high scores, shows the
 * score sheet, then NextLevel unpauses and loads the next scene. Options, custom toggles, unlock
 * progress and the user name are stored through ES2 under fixed keys, and PatchNewVersion converts
 * saves written in older key layouts. Awake must build the ES2 settings before LoadSettings reads
 * them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GameSettings : MonoBehaviour {
	public enum e_GameType {
		RandomMission,
		Patrol,
		Tutorial,
		Challenge
	}
	
	/// <summary>
	/// Numeric order matters: unlock progress is stored as a difficulty number, ApplyDifficulty
	/// tests &gt;= Hard, GameOver tests &lt; Custom and AdvanceProgress caps at Custom, so
	/// reordering or inserting members changes what saved progress means.
	/// </summary>
	public enum e_Difficulty {
		Easy,
		Medium,
		Hard,
		Sim,
		Custom
	}

	/// <summary>
	/// None means no mission end is pending, which Update relies on before it runs a delayed game
	/// over.
	/// </summary>
	public enum e_MissionEndState {
		None,
		Sunk,
		ConvoyDestroyed,
		Disengaged,
		Quit
	}

	public bool m_startSubmerged = true;
	public bool m_playTheme = true;
	public Lighting.e_TimeOfDay m_timeOfDay = Lighting.e_TimeOfDay.Random;
	public Lighting.e_LightRig m_lightRig = Lighting.e_LightRig.Random;
	public float m_volume = 1.0f;
	public bool m_godMode = false;
	public bool m_invertPan = false;
	public bool m_toggleTurnButtons = false;
	/// <summary>
	/// The speed that Unpause restores and that IncreaseTimeScale and DecreaseTimeScale double and
	/// halve.
	/// </summary>
	public float m_timeScale = 1.0f;
	public bool m_ignoreSub = false;
	public float m_zoomMultiplier = 1;
	public bool m_displayDebug = false;
	public bool m_HDWater = false;
	public e_Difficulty m_difficulty = e_Difficulty.Medium;
	public bool m_paused = false;
	public bool m_mouseUI = false;
	public float m_aspectRatio = 0;
	public e_GameType m_gameType = e_GameType.RandomMission;
	/// <summary>
	/// Set only by SetChallenge; while it is null GetGameIndex returns 0.
	/// </summary>
	Challenge m_challenge;

	/// <summary>
	/// Awake creates both; every read and write shown in this class uses m_ES2Settings.
	/// </summary>
	public ES2Settings m_ES2Settings;
	public ES2Settings m_ES2Encrypted;

	public static string pkb64p4 = "PUBLIC_KEY_PART_4_PLACEHOLDER";
	
	private static GameSettings instance;
	/// <summary>
	/// Looks up an object named "GameSettings" and creates one with that name if none has the
	/// component, so Destroy, which searches by the same name, finds whichever object is in use.
	/// </summary>
	public static GameSettings Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find("GameSettings");
				if (go) {
					instance = go.GetComponent<GameSettings>();
				}
				if (instance == null) {
					go = new GameObject("GameSettings");
					instance = go.AddComponent<GameSettings>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Drops the cached reference so any access during shutdown does a fresh lookup instead of
	/// reusing a component being torn down.
	/// </summary>
	public void OnApplicationQuit() {
		instance = null;
	}

	public void Awake() {
		// Keeps the object across the scene loads that NextLevel starts, so settings and mission
		// state outlive each level.
		DontDestroyOnLoad(this);
		
		Application.runInBackground = false;
		
		// These must exist before LoadSettings, which reads through Instance.m_ES2Settings.
		m_ES2Settings = new ES2Settings();
		m_ES2Settings.encrypt = false;
		m_ES2Settings.encryptionPassword = "ES2_ENCRYPTION_PASSWORD";
		
		m_ES2Encrypted = new ES2Settings();
		m_ES2Encrypted.encrypt = true;
		m_ES2Encrypted.encryptionPassword = "ES2_ENCRYPTION_PASSWORD";
		
		LoadSettings();
		
		// Level 1 is the default, so iPhone and any platform not listed below stay at 1; Android
		// gets 2, WP8 and ARM Metro 3, desktop and web players and editors 5.
		m_hardwareLevel = 1;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			m_hardwareLevel = 1;
		}
		else if (Application.platform == RuntimePlatform.Android) {
			m_hardwareLevel = 2;
		}
		else if (Application.platform == RuntimePlatform.WP8Player) {
			m_hardwareLevel = 3;
		}
		else if (Application.platform == RuntimePlatform.MetroPlayerARM) {
			m_hardwareLevel = 3;
		}
		else if (Application.platform == RuntimePlatform.OSXEditor ||
		         Application.platform == RuntimePlatform.OSXPlayer || 
		         Application.platform == RuntimePlatform.WindowsEditor ||
		         Application.platform == RuntimePlatform.WindowsPlayer || 
		         Application.platform == RuntimePlatform.WindowsWebPlayer ||
		         Application.platform == RuntimePlatform.OSXWebPlayer) {
			m_hardwareLevel = 5;
		}
		
		// For example 1920x1080 gives 1.777…; integer division would give 1, hence the float
		// casts.
		m_aspectRatio = (float)Screen.width / (float)Screen.height;

		string txt = string.Empty;
		txt += GameInfo.Product + " " + GameInfo.Version;
		if (GameInfo.LiteVersion) {
			txt += " Lite";
		}
		txt += "\nResolution: "+Screen.width+"x"+Screen.height+"   Aspect ratio: "+m_aspectRatio;
		txt += "\nApplication Data path: "+Application.persistentDataPath;

		if (Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.WindowsPlayer ||
		    Application.platform == RuntimePlatform.WP8Player ||
		    Application.platform == RuntimePlatform.MetroPlayerARM ||
		    Application.platform == RuntimePlatform.MetroPlayerX64 ||
		    Application.platform == RuntimePlatform.MetroPlayerX86) {
			// Only the platforms in the list above get a five times zoom; the rest keep the
			// field's value.
			m_zoomMultiplier = 5;
		}
		
		txt += "\nPlatform: " + Application.platform.ToString() + " Hardware Level: " + Instance.m_hardwareLevel;
		Debug.Log(txt);

		// Levels 1 and 2 get the smaller effect budget: an Android device (level 2) gets 5 fires,
		// 4 to 8 debris pieces and wakes lasting 45 with spacing 10, against 12 fires, 8 to 16
		// pieces and 90 elsewhere.
		if (m_hardwareLevel < 3) {
			m_maxShipFires = 5;
			m_maxExplosionDebrisCount = new Vector2(4f, 8f);
			m_wakeLifetime = 45;
			m_waveLifetime = 40;
			m_wakeSegmentSpacing = 10;
			m_waveSegmentSpacing = 10;
		}
		else {
			m_maxShipFires = 12;
			m_maxExplosionDebrisCount = new Vector2(8f, 16f);
			m_wakeLifetime = 90;
			m_waveLifetime = 80;
			m_wakeSegmentSpacing = 5;
			m_waveSegmentSpacing = 5;
		}
		m_HDWater = false;
		if (m_hardwareLevel >= 5) {
			m_HDWater = true;
		}
		m_HDWater = false;
	}
	
	/// <summary>
	/// Start runs after every Awake, so the mission timer begins at zero once the object is set up.
	/// </summary>
	public void Start() {
		AutoSetMouseUI();
		
		m_missionTime = 0;
	}
	
	public bool m_computerTargeting = true;
	public bool m_visibleSonar = true;
	public bool m_visibleSearchState = true;
	public bool m_doubleSpeeds = true;
	public bool m_showDepthCharges = true;
	public bool m_chartViewShips = true;
	public bool m_dudTorpedoes = false;
	public bool m_convoyZigZag = false;
	
	public float m_missionTime;
	/// <summary>
	/// A realtime deadline set by the delayed GameOver overload; 0 means nothing is scheduled.
	/// </summary>
	float m_delayedEndTime = 0;
	public e_MissionEndState m_endState;
	
	public int m_hardwareLevel;
	
	public int m_maxShipFires;
	public Vector2 m_maxExplosionDebrisCount;
	
	public int m_wakeLifetime;
	public int m_waveLifetime;
	public float m_wakeSegmentSpacing;
	public float m_waveSegmentSpacing;
	
	/// <summary>
	/// Static, so one value is shared: 2 when double speeds apply and 1 otherwise, set by
	/// ApplyDifficulty and LoadCustomGameSettings.
	/// </summary>
	public static float m_globalSpeedMultiplier = 2f;
	
	/// <summary>
	/// Bounds for the time scale steps: doubling past 16 wraps to 1, halving below 0.25 clamps to
	/// 0.25.
	/// </summary>
	public static float m_maxTimeScale = 16.0f;
	public static float m_minTimeScale = 0.25f;
	
	/// <summary>
	/// Destroys the object found by name and clears the cache, so the next Instance access finds or
	/// creates a new one that runs Awake and reloads settings.
	/// </summary>
	public static void Destroy() {
		Destroy(GameObject.Find("GameSettings"));	
		instance = null;
	}
	
	public static bool DevMode() {
		return (Application.platform == RuntimePlatform.WindowsEditor ||
		        Application.platform == RuntimePlatform.OSXEditor);
	}
	
	public static e_Difficulty Difficulty {
		get { return Instance.m_difficulty; }
		set { Instance.m_difficulty = value; }
	}
	
	public static bool MouseUI {
		get { return Instance.m_mouseUI; }
		set { Instance.m_mouseUI = value; }
	}

	public static void AutoSetMouseUI() {

		// True for the Windows and OSX players and the Windows editor, false on every other
		// platform.
		MouseUI = 
		        (Application.platform == RuntimePlatform.WindowsPlayer) ||
		        (Application.platform == RuntimePlatform.OSXPlayer) ||
				(Application.platform == RuntimePlatform.WindowsEditor);
		Debug.Log("Application.platform: " + Application.platform + " MouseUI: " + MouseUI);
	}
	
	/// <summary>
	/// Sounds and GUI darkening change only when moving from unpaused to paused, so repeated calls
	/// don't stack; the time scale is zeroed on every call.
	/// </summary>
	public void Pause(bool pauseSounds) {
		if (m_paused == false) {
			if (pauseSounds) {
				SoundManager.Instance.PauseAllSounds();
			}
			CameraFade.DarkenGUI();
		}
		Time.timeScale = 0;
		m_paused = true;
		return;
	}
	public void Pause() {
		Pause(true);
	}
	
	public void Unpause() {
		// Restores the chosen speed rather than 1, so a game running at 4x before a pause resumes
		// at 4x.
		Time.timeScale = m_timeScale;
		SoundManager.Instance.UnpauseAllSounds();
		CameraFade.RevealGUI();
		m_paused = false;
	}
	
	/// <summary>
	/// Custom loads the saved toggles; any other level derives them. Sim turns off computer
	/// targeting, search state and sonar and turns on dud torpedoes; zigzagging convoys start at
	/// Hard, so Hard and Sim get it. The GUI is refreshed in both cases.
	/// </summary>
	public static void ApplyDifficulty() {

		if (Difficulty == e_Difficulty.Custom) {

			LoadCustomGameSettings();
		}
		else {
			Instance.m_computerTargeting = !(Difficulty == e_Difficulty.Sim);
			Instance.m_dudTorpedoes = (Difficulty == e_Difficulty.Sim);
			Instance.m_visibleSearchState = !(Difficulty == e_Difficulty.Sim);
			Instance.m_visibleSonar = !(Difficulty == e_Difficulty.Sim);
			Instance.m_convoyZigZag = (Difficulty >= e_Difficulty.Hard);
			Instance.m_doubleSpeeds = true;
			Instance.m_showDepthCharges = true;
			Instance.m_chartViewShips = true;
			m_globalSpeedMultiplier = 2f;
		}

		GUI2D.UpdateGUIVisibility();
	}

	public static void SetGameType(e_GameType gameType) {
		Instance.m_gameType = gameType;
	}

	public static bool PatrolMode() {
		return (Instance.m_gameType == e_GameType.Patrol);
	}

	public static bool ChallengeMode() {
		return (Instance.m_gameType == e_GameType.Challenge);
	}

	public static Challenge GetChallenge() {
		return Instance.m_challenge;
	}

	/// <summary>
	/// challenge must not be null, since its time of day, light rig and start depth are copied into
	/// the settings the next level reads.
	/// </summary>
	public static void SetChallenge(Challenge challenge) {
		SetGameType(e_GameType.Challenge);
		Instance.m_challenge = challenge;
		Instance.m_timeOfDay = challenge.timeOfDay;
		Instance.m_lightRig = challenge.lightRig;
		Instance.m_startSubmerged = challenge.startSubmerged;

	}

	/// <summary>
	/// Outside patrol mode the level is always "Wrapper". In patrol mode ConvoyDestroyed,
	/// Disengaged and None return to "Patrol", while Sunk and Quit go to "Wrapper".
	/// </summary>
	public void NextLevel() {
		string level = "Wrapper";

		if (PatrolMode()) {
			level = "Patrol"; 

			if (m_endState == e_MissionEndState.ConvoyDestroyed
			    || m_endState == e_MissionEndState.Disengaged) {
				level = "Patrol";
			}
			else if (m_endState == e_MissionEndState.Sunk) {

				Patrol.Instance.m_endState = Patrol.PatrolEndState.Sunk;
				level = "Wrapper";
			}
			else if (m_endState == e_MissionEndState.Quit) {
				level = "Wrapper";
			}

			// Every end but Quit adds the mission's minutes to patrol progress and saves: a 90
			// second encounter adds 1.5.
			if (m_endState != e_MissionEndState.Quit) {
				Patrol.Instance.m_progress += m_missionTime/60f;
				Patrol.Instance.Save();
			}
		}

		// Restores the time scale before loading, so the new scene doesn't start frozen at time
		// scale 0.
		Unpause();

		LoadingScreen.loadLevel(level, 1.5f); 
	}

	public static int GetGameIndex() {
		int index = 0;
		if (Instance.m_challenge != null) {
			index = Instance.m_challenge.index;
		}
		return index;
	}


	/// <summary>
	/// Sets the end state and closes the convoy's stats; challenges hand off to ChallengeCompleted.
	/// Otherwise it may advance mission progress, builds the end message, handles a sunk patrol
	/// (save deleted, score card rebuilt, scores offered), pauses, shows the score sheet when
	/// needed and loads the next level.
	/// </summary>
	public IEnumerator GameOver(e_MissionEndState state) {

		m_endState = state;
		GameStats.EndConvoy();
		
		if (!PatrolMode()) {

			if (ChallengeMode()) {
				StartCoroutine(ChallengeCompleted(state));
				yield break;
			}

			//beat missionsfirst time, advance next level
			if ((int)Difficulty == GetProgress(e_GameType.RandomMission)) {
				// Progress is the highest unlocked difficulty, so only a win at that level with at
				// least one ship sunk unlocks the next: progress 1 and a Medium win with a kill
				// save 2.
				if (state == e_MissionEndState.ConvoyDestroyed || state == e_MissionEndState.Disengaged) {
					if (ScoreCard.Instance.m_shipsSunk.Count > 0) {
						AdvanceProgress(e_GameType.RandomMission);
					}
				}
			}
		}
		
		string endString = "Mission Ended";
		// Shown only when something was sunk, except that Sunk below always forces it.
		bool ShowScoreCard = (ScoreCard.Instance.m_shipsSunk.Count > 0);

		if (state == e_MissionEndState.ConvoyDestroyed) {
			endString = "Victory! Convoy Destroyed";
		}
		
		else if (state == e_MissionEndState.Disengaged) {
			endString = "Disengaged. Mission Results:";
		}
		
		else if (state == e_MissionEndState.Sunk) {
			endString = "Sub Destroyed, Mission Failed.";
			GameStats.Stop();
			ShowScoreCard = true;
			if (PatrolMode()) {
				Patrol.DeleteSave();
				endString += " Patrol results:";
				
				// the score card is rebuilt from the whole patrol, then this encounter's sunk ships are added back
				List<ScoreCard.ScoreShip> encounterShipsSunk = new List<ScoreCard.ScoreShip>();
				encounterShipsSunk.AddRange(ScoreCard.Instance.m_shipsSunk);
				
				// This replaces the card with whole-patrol totals, which is why the encounter's
				// ships were copied out first and are added back after.
				Patrol.UpdateScoreCard();
				
				foreach (ScoreCard.ScoreShip sunkship in encounterShipsSunk) {
					ScoreCard.AddShip(sunkship);
				}
				
				Highscores.SaveLocalPatrolScore();
				
				yield return StartCoroutine(GameStats.Instance.DisplayStats());
				
				// Custom games are left off the leaderboards; each lookup is keyed by difficulty,
				// game type and challenge index.
				if (Difficulty < e_Difficulty.Custom) {
					
					yield return StartCoroutine(Highscores.Instance.GetMinLeaderboardScore(Difficulty, m_gameType, GetGameIndex()));
					// The score is offered to the network board only when it beats the lowest
					// score fetched just above.
					if (ScoreCard.GetTotalScore() > Highscores.Instance.m_minHighScore) {
						yield return StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(ScoreCard.GetTotalScore(), 0));
					}
				}
			}
		}

		else if (state == e_MissionEndState.Quit) {
			endString = "Mission Aborted";
		}
		
		// After a Sunk end Pause() is not called, so sounds keep playing; Pause(false) then
		// freezes time without touching sound.
		if (state != e_MissionEndState.Sunk) {
			Pause();
		} 
		Pause(false);
		
		if (ShowScoreCard) {
			CameraFade.DarkenGUI();
			string col1Header = "Name";
			// A sunk patrol's card lists the whole patrol, whose rows are labelled by day rather
			// than by ship name.
			if (PatrolMode() && state == e_MissionEndState.Sunk) {
				col1Header = "Day";
			}
			yield return StartCoroutine(ScoreCard.Instance.ShowScoreSheet(endString, col1Header));
		}
		

		
		NextLevel();
		
		yield return 0;
	}

	/// <summary>
	/// Only a destroyed convoy counts as a finished challenge; every other end skips straight to
	/// NextLevel.
	/// </summary>
	IEnumerator ChallengeCompleted(e_MissionEndState state) {

		GameStats.Stop();
		
		if (state == e_MissionEndState.ConvoyDestroyed) {

			// Taken before the waits below, since Update keeps adding to m_missionTime while the
			// combat level stays loaded.
			float finishTime = m_missionTime;
			
			CameraFade.DarkenGUI();

			//beat missionsfirst time, advance next level
			if ((int)Difficulty == GetProgress(e_GameType.Challenge, Instance.m_challenge.index)) {
				// Same unlock rule as random missions, but the progress is kept per challenge
				// index.
				AdvanceProgress(e_GameType.Challenge, Instance.m_challenge.index);
			}
			
			string msg = m_challenge.GetResultsString(finishTime);

			yield return StartCoroutine(GUIInfoBox.Instance.Display(msg, 1f, "Menu"));
			
			Highscores.SaveLocalChallengeScore(finishTime);
			yield return StartCoroutine(Highscores.Instance.GetMinLeaderboardScore(Difficulty, m_gameType, GetGameIndex()));
			// Lower times are better, and a best time of 0 means no entry, so any finish
			// qualifies.
			if (Highscores.Instance.m_minBestTime == 0 || finishTime < Highscores.Instance.m_minBestTime) {
				yield return StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(0, finishTime));
			}
		}
		
		NextLevel();
		
		yield return 0;
	}
	
	
	
	/// <summary>
	/// Uses real time so the deadline still passes when Time.timeScale is 0 or changed; Update
	/// starts the game over once it is reached.
	/// </summary>
	public void GameOver(e_MissionEndState state, float delay) {
		m_delayedEndTime = Time.realtimeSinceStartup + delay;	
		m_endState = state;
	}
	
	void Update() {

		if (LoadingScreen.CombatLevelLoaded) {
			// deltaTime is scaled, so this counts game time: at 4x one real second adds 4, and
			// nothing is added while paused.
			m_missionTime += Time.deltaTime;
		}

		if (m_endState != e_MissionEndState.None && 
		    m_delayedEndTime > 0 && 
		    Time.realtimeSinceStartup >= m_delayedEndTime) {
			// Delayed game over
			m_delayedEndTime = 0;
			StartCoroutine(GameOver(m_endState));
		}
	}
	
	/// <summary>
	/// Steps through 1, 2, 4, 8, 16; doubling 16 gives 32, which wraps back to 1.
	/// </summary>
	public static void IncreaseTimeScale() {
		Instance.m_timeScale *= 2.0f;
		if (Instance.m_timeScale > m_maxTimeScale) {
			Instance.m_timeScale = 1.0f;
		}
		Time.timeScale = Instance.m_timeScale;
	}
	
	public static void DecreaseTimeScale() {
		// Halving 0.25 gives 0.125, which is clamped back to 0.25, so repeated calls stop there.
		Instance.m_timeScale *= 0.5f;
		if (Instance.m_timeScale < m_minTimeScale) {
			Instance.m_timeScale = m_minTimeScale;
		}
		Time.timeScale = Instance.m_timeScale;
	}
	
	public static void ResetTimeScale() {
		// Only a paused or sped-up game is reset; slow motion below 1 is kept. Resetting from 0
		// also unfreezes time without going through Unpause.
		if (Time.timeScale == 0 || Time.timeScale > 1) {
			Instance.m_timeScale = 1;
			Time.timeScale = 1;
			GUI2D.Instance.SetTimeScalebuttonText();
		}
	}
	
	/// <summary>
	/// Disengaging needs every convoy destroyer to allow it and no flooding damage; with no
	/// destroyers only the flooding check applies.
	/// </summary>
	public bool GetAllowDisengage() {

		foreach (ConvoyDestroyer cd in Convoy.Instance.m_convoyDestroyers) {
			if (!cd.OkayToDisengage()) {
				return false;
			}
		}

		if (SubDamage.Instance.GetDamageState(SubDamage.e_Location.flooding) != SubDamage.e_DamageState.Undamaged) {
			return false;
		}

		return true;
	}
	
	public static void SaveSettings() {
		try {
			// The write order (theme, volume, turn buttons) is the order LoadSettings reads, so
			// the two must change together.
			using (ES2Writer writer = ES2Writer.Create("GameSettings", Instance.m_ES2Settings)) {
				writer.Write<bool>(Instance.m_playTheme);
				writer.Write<float>(Instance.m_volume);
				writer.Write<bool>(Instance.m_toggleTurnButtons);
				writer.Save(false);
			}
		} 
		catch (Exception ex) {
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}
	
	
	public static void SaveCustomGameSettings() {
		try {
			// These eight values must stay in the order LoadCustomGameSettings reads them back.
			using (ES2Writer writer = ES2Writer.Create("CustomGameSettings", Instance.m_ES2Settings)) {
				writer.Write<bool>(Instance.m_computerTargeting);
				writer.Write<bool>(Instance.m_dudTorpedoes);
				writer.Write<bool>(Instance.m_visibleSearchState);
				writer.Write<bool>(Instance.m_visibleSonar);
				writer.Write<bool>(Instance.m_convoyZigZag);
				writer.Write<bool>(Instance.m_doubleSpeeds);
				writer.Write<bool>(Instance.m_showDepthCharges);
				writer.Write<bool>(Instance.m_chartViewShips);
				writer.Save(false);
			}
		} 
		catch (Exception ex) {
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}

	public static void LoadSettings() {
		try {
			
			// Theme playback defaults to on when no settings file exists yet.
			Instance.m_playTheme = true;
			
			if (ES2.Exists("GameSettings")) {
				using (ES2Reader reader = ES2Reader.Create("GameSettings", Instance.m_ES2Settings)) {

					Instance.m_playTheme = reader.Read<bool>();
					SetVolume(reader.Read<float>());
					// A file with only the first two values fails here; the toggle keeps its
					// current value and the file is rewritten with all three.
					try {
						Instance.m_toggleTurnButtons = reader.Read<bool>();
					}
					catch {
						Debug.Log("Failed to read ToggleTurnButtons state; defaulting to false");
						SaveSettings();
					}
					
				}
			}
		}
		catch (Exception ex) {
			// Any other read failure is logged and the file is overwritten with the current
			// in-memory values.
			Debug.Log("Failed to load settings: "+ex.ToString());
			SaveSettings();
		}
	}
	
	public static void LoadCustomGameSettings() {

		// Defaults used when no custom file exists: every aid off, dud torpedoes and zigzag on,
		// normal speeds.
		Instance.m_computerTargeting = false;
		Instance.m_dudTorpedoes = true;
		Instance.m_visibleSearchState = false;
		Instance.m_visibleSonar = false;
		Instance.m_convoyZigZag = true;
		Instance.m_doubleSpeeds = false;
		Instance.m_showDepthCharges = false;
		Instance.m_chartViewShips = false;

		if (ES2.Exists("CustomGameSettings")) {
			using (ES2Reader reader = ES2Reader.Create("CustomGameSettings", Instance.m_ES2Settings)) {
				Instance.m_computerTargeting = reader.Read<bool>();
				Instance.m_dudTorpedoes = reader.Read<bool>();
				Instance.m_visibleSearchState = reader.Read<bool>();
				Instance.m_visibleSonar = reader.Read<bool>();
				Instance.m_convoyZigZag = reader.Read<bool>();
				Instance.m_doubleSpeeds = reader.Read<bool>();
				Instance.m_showDepthCharges = reader.Read<bool>();
				Instance.m_chartViewShips = reader.Read<bool>();
			}
		}

		// Custom games choose the speed multiplier from their own toggle: 2 when double speeds are
		// on, else 1.
		if (Instance.m_doubleSpeeds) {
			m_globalSpeedMultiplier = 2f;
		} else {
			m_globalSpeedMultiplier = 1f;
		}
	}
	
	public static void SetVolume(float volume) {
		Instance.m_volume = volume;
		AudioListener.volume = volume;
	}
	
	/// <summary>
	/// Challenges get one key per index, such as "UnlockProgressChallenge/2"; a game type with no
	/// key returns an empty string.
	/// </summary>
	static string GetGameTypeUnlockSaveString(e_GameType gameType, int gameIndex) {
		if (gameType == e_GameType.Patrol) {
			return "UnlockProgress"; //leave like this for legacy
		}
		else if (gameType == e_GameType.RandomMission) {
			return "UnlockProgressSingle";
		}
		else if (gameType == e_GameType.Challenge) {
			return "UnlockProgressChallenge/"+gameIndex;
		}
		return string.Empty;
	}

	static string GetGameTypeUnlockSaveString(e_GameType gameType) {
		return GetGameTypeUnlockSaveString(gameType, 0);
	}

	/// <summary>
	/// A last-run version that System.Version can't parse throws and is only logged. For example
	/// "1.2.0" skips the progress copy but runs the save file conversion, since it is below 1.5.04
	/// (parsed as 1.5.4).
	/// </summary>
	public static void PatchNewVersion() {


		string lastver = GameInfo.GetLastVersionRun();
		Debug.Log("last version run: " + lastver);

		try {

			Version lastVersion = new Version(lastver);

			if (lastVersion.CompareTo(new Version("1.1.4")) < 0) {

				PatchProgress();
			}

			if (lastVersion.CompareTo(new Version("1.5.04")) < 0) {
				PatchSaveFiles();
			}
		} 
		catch  {
			Debug.LogError("Error patching new version (last version: "+lastver+")");
		}
	}
	
	/// <summary>
	/// Copies the patrol unlock value into the single-mission key; with no patrol key nothing is
	/// written.
	/// </summary>
	public static void PatchProgress() {
		Debug.Log("Patching progress...");
		
		try {
			if (!ES2.Exists(GetGameTypeUnlockSaveString(e_GameType.Patrol))) {
				return;
			}
			
			int oldProgress = ES2.Load<int>(GetGameTypeUnlockSaveString(e_GameType.Patrol));
			
			ES2.Save(oldProgress, GetGameTypeUnlockSaveString(e_GameType.RandomMission));
			Debug.Log("patched single mission progress to " + oldProgress);


		} catch {
			Debug.LogError("Error patching progress");
		}
	}
	
	/// <summary>
	/// Moves separately stored values into the combined GameSettings and CustomGameSettings files;
	/// a key that is absent leaves the current value in place.
	/// </summary>
	public static void PatchSaveFiles() {
		Debug.Log("Patching save files...");
		
		try {

			if (ES2.Exists("Volume")) {
				SetVolume(ES2.Load<float>("Volume"));
			}
			SaveSettings();

			if (ES2.Exists("ComputerTargeting"))
				Instance.m_computerTargeting = ES2.Load<bool>("ComputerTargeting");
			if (ES2.Exists("DudTorpedoes"))
				Instance.m_dudTorpedoes = ES2.Load<bool>("DudTorpedoes");
			if (ES2.Exists("VisibleSearchState"))
				Instance.m_visibleSearchState = ES2.Load<bool>("VisibleSearchState");
			if (ES2.Exists("VisibleSonar"))
				Instance.m_visibleSonar = ES2.Load<bool>("VisibleSonar");
			if (ES2.Exists("ConvoyZigZag"))
				Instance.m_convoyZigZag = ES2.Load<bool>("ConvoyZigZag");
			if (ES2.Exists("DoubleSpeeds"))
				Instance.m_doubleSpeeds = ES2.Load<bool>("DoubleSpeeds");
			if (ES2.Exists("ShowDepthCharges"))
				Instance.m_showDepthCharges = ES2.Load<bool>("ShowDepthCharges");
			if (ES2.Exists("ChartViewShips"))
				Instance.m_chartViewShips = ES2.Load<bool>("ChartViewShips");

		} catch {
			Debug.LogError("Error patching save files");
		}
		// Outside the try, so the custom file is written even when a load above failed.
		SaveCustomGameSettings();
		
		
		// Converts an old patrol save stored as separate keys into one patrolSave file; the write
		// order here is the field order of the new file.
		if (ES2.Exists("patrol/Saved")) {
			try {

				using (ES2Writer writer = ES2Writer.Create("patrolSave", Instance.m_ES2Settings)) {
					string relpath = "patrol/";
					string encrypt = string.Empty;
					// When the old save has a "Valid" key its values were stored encrypted, so
					// every key below carries the encryption query.
					if (ES2.Exists( relpath + "Valid")) {
						encrypt = "?encrypt=true&password=PATROL_SAVE_PASSWORD";
					}
					
					ES2.Save(3, "PatrolVersion");
					writer.Write<int>(3);
					
					writer.Write<string>(ES2.Load<string>(relpath + "Name" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "Difficulty" + encrypt));
					writer.Write<string>(ES2.Load<string>(relpath + "StartTime" + encrypt));
					writer.Write<float>(ES2.Load<float>(relpath + "Progress" + encrypt));
					writer.Write<Vector3>(ES2.Load<Vector3>(relpath + "Position" + encrypt));
					writer.Write<Vector3>(ES2.Load<Vector3>(relpath + "Destination" + encrypt));
					writer.Write<int>(ES2.LoadList<int>(relpath + "ResupplyPoints" + encrypt));
					writer.Write<int>(ES2.LoadList<int>(relpath + "ConvoySpots" + encrypt));
					writer.Write<int>(ES2.LoadList<int>(relpath + "ConvoySpotTimes" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "EncounterCount" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "SubType" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "Torpedoes" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "Shells" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "Decoys" + encrypt));
					writer.Write<float>(ES2.Load<float>(relpath + "Fuel" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "EndState" + encrypt));
					writer.Write<float>(ES2.Load<float>(relpath + "TimeToNextEncounter" + encrypt));
					writer.Write<int>(ES2.Load<int>(relpath + "NextConvoySpotTime" + encrypt));
					// This list is optional in old saves, so it is written only when present.
					if (ES2.Exists(relpath + "SubDestroyedLocations" + encrypt)) {
						writer.Write<int>(ES2.LoadList<int>(relpath + "SubDestroyedLocations" + encrypt));
					}
					writer.Save(false);


				}
					
				// The convoy count read here also decides how many ConvoyStats files the loop
				// below converts.
				int numConvoysCompleted = 0;
				using (ES2Writer writer = ES2Writer.Create("gameStatsSave", Instance.m_ES2Settings)) {
					string relpath = "gameStats/";
					writer.Write<string>(ES2.Load<string>(relpath + "starttime"));
					writer.Write<int>(ES2.Load<int>(relpath + "resupplies"));
					numConvoysCompleted = ES2.Load<int>(relpath + "convoyCount");
					writer.Write<int>(numConvoysCompleted);
					writer.Save(false);
				}
				
				for (int i=1; i <= numConvoysCompleted; i++) {
					Debug.Log("Converting Convoy #" + i);
					// Old keys "ConvoyStats1/", "ConvoyStats2/"… become files "ConvoyStats_1",
					// "ConvoyStats_2"…
					using (ES2Writer writer = ES2Writer.Create("ConvoyStats_"+i, Instance.m_ES2Settings)) {
						string relpath = "ConvoyStats"+i+"/";
						writer.Write<int>(ES2.Load<int>(relpath + "index"));
						writer.Write<int>(ES2.Load<int>(relpath + "torpedoesFired"));
						writer.Write<int>(ES2.Load<int>(relpath + "torpedoesHit"));
						writer.Write<int>(ES2.Load<int>(relpath + "spreadsFired")); 
						writer.Write<int>(ES2.Load<int>(relpath + "shellsFired"));
						writer.Write<int>(ES2.Load<int>(relpath + "shellsHit")); 
						writer.Write<int>(ES2.Load<int>(relpath + "decoysFired")); 
						writer.Write<int>(ES2.Load<int>(relpath + "subPinged")); 
						writer.Write<int>(ES2.Load<int>(relpath + "decoyPinged")); 
						writer.Write<int>(ES2.Load<int>(relpath + "enemyShellsFired")); 
						writer.Write<int>(ES2.Load<int>(relpath + "enemyShellsHit")); 
						writer.Write<int>(ES2.Load<int>(relpath + "depthChargesDropped")); 
						writer.Write<int>(ES2.Load<int>(relpath + "depthChargeDamageTaken")); 
						writer.Write<int>(ES2.Load<int>(relpath + "collisionDamageTaken"));
						writer.Write<string>(ES2.Load<string>(relpath + "realStartTime"));
						writer.Write<string>(ES2.Load<string>(relpath + "realEndTime")); 
						writer.Write<float>(ES2.Load<float>(relpath + "gameStartTime"));
						writer.Write<float>(ES2.Load<float>(relpath + "gameDuration")); 
						writer.Write<int>(ES2.Load<int>(relpath + "endState"));
						writer.Write<int>(ES2.LoadArray<int>(relpath + "shipTypesSunk"));
						writer.Write<int>(ES2.LoadArray<int>(relpath + "shipTypesEncountered"));
						writer.Save(false);
					}
				}


			}
			catch (Exception ex) {
					Debug.LogError("Patch Saved Patrol error: " + ex.ToString());
			}
		}

	}
	
	/// <summary>
	/// Deletes the old separate keys; the convoy loop covers indices 1 to 29.
	/// </summary>
	static void DeletePatchedFiles() {
		Debug.Log("Deleting patched files.");


		ES2.Delete("PlayTheme");
		ES2.Delete("Volume");
		ES2.Delete("ComputerTargeting");
		ES2.Delete("DudTorpedoes");
		ES2.Delete("VisibleSearchState");
		ES2.Delete("VisibleSonar");
		ES2.Delete("ConvoyZigZag");
		ES2.Delete("DoubleSpeeds");
		ES2.Delete("ShowDepthCharges");
		ES2.Delete("ChartViewShips");
		ES2.Delete("patrol/");
		ES2.Delete("gameStats/");
		for (int i=1; i<30; i++) {
			ES2.Delete("ConvoyStats" + i + "/");
		}

	}
	
	/// <summary>
	/// With no saved key the result is 0, so only Easy counts as unlocked.
	/// </summary>
	public static int GetProgress(e_GameType gameType, int gameIndex) {
		int progress =0;
		string saveString = GetGameTypeUnlockSaveString(gameType, gameIndex);

		if (ES2.Exists(saveString)) {
			progress = ES2.Load<int>(saveString);
		}
		return progress;
	}
	
	public static int GetProgress(e_GameType gameType) {
		return GetProgress(gameType, 0);
	}


	
	/// <summary>
	/// Adds one up to Custom (4) and saves even when already capped, so a value of 4 is rewritten
	/// as 4.
	/// </summary>
	public static int AdvanceProgress(e_GameType gameType, int gameIndex) {
		int progress = GetProgress(gameType, gameIndex);
		
		if (progress < (int)e_Difficulty.Custom) {
			progress += 1;
		}
		Debug.Log("Advancing " + gameType + " (" + gameIndex + ") progress to " + progress);
		ES2.Save(progress, GetGameTypeUnlockSaveString(gameType, gameIndex));
		return progress;
	}

	public static int AdvanceProgress(e_GameType gameType) {
		return AdvanceProgress(gameType, 0);
	}

	public static void UnlockAllDifficulties() {
		// Five rounds of single steps raise any value from 0 to the cap of 4, for patrol, random
		// missions and challenge indices 0 to 3.
		for (int i =0; i <= (int)e_Difficulty.Custom; i++) {
			AdvanceProgress(e_GameType.Patrol);
			AdvanceProgress(e_GameType.RandomMission);
			for (int j = 0; j <= 3; j++) {
				AdvanceProgress(e_GameType.Challenge, j);
			}
		}
	}
	
	public static string LoadUserName() {
		string username = string.Empty;
		
		// Returns an empty string when no name has been saved.
		if (ES2.Exists("Username")) {
			username = ES2.Load<string>("Username");
		}
		return username;
	}
	
	public static void SaveUserName(string username) {
		ES2.Save(username, "Username");
	}
	
	/// <summary>
	/// Deletes every stored key listed here, the per-difficulty keys built from enum names such as
	/// "Hard_scores", and the patrol save. In memory only m_playTheme is reset; the other fields
	/// keep their values until reloaded.
	/// </summary>
	public IEnumerator FactoryReset() {

		string[] deleteItems = {"PlayTheme"
			,"Volume"
			,"Username"
			,GetGameTypeUnlockSaveString(e_GameType.Patrol)
			,GetGameTypeUnlockSaveString(e_GameType.RandomMission)
			,"UnlockProgressChallenge/"
			,"ChallengeBestTime/"
			,"ComputerTargeting"
			,"DudTorpedoes"
			,"VisibleSearchState"
			,"VisibleSonar"
			,"ConvoyZigZag"
			,"ShowDepthCharges"
			,"ChartViewShips"
			,"CustomGameSettings"
			,"GameSettings"
		};

		Array diffs = Enum.GetValues(typeof(e_Difficulty));
		foreach (e_Difficulty difficulty in diffs) {
			ES2.Delete("PatrolContextViewed_" + difficulty.ToString());
			ES2.Delete(difficulty.ToString() + "_scores");
			ES2.Delete(difficulty.ToString() + "_dates");
		}
		Patrol.DeleteSave();

		foreach (string delItem in deleteItems) {
			ES2.Delete(delItem);
		}

		m_playTheme = true;

		yield return 0;
	}
	
}
