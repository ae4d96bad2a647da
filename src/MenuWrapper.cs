using UnityEngine;
using System.Collections;

/// <summary>
/// The main menu ("MenuWrapper" object in the "Wrapper" level, where the game starts).
/// Main: Play, Tutorial, Settings. Play: Random Mission and War Patrol (each only when bought,
/// otherwise the store opens), Challenges, High Scores, Store. Difficulty: the unlocked difficulties
/// of the mode picked. Settings: volume, factory reset.
/// </summary>
public class MenuWrapper : Menu
{
	public enum Mode
	{
		Main,
		Play,
		Difficulty,
		Settings
	}
	public Mode m_mode = Mode.Main;
	GameSettings.e_GameType m_gameType;

	private static MenuWrapper instance;
	public static new MenuWrapper Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("MenuWrapper");
				if(obj)
					instance = obj.GetComponent<MenuWrapper>();
			}
			return instance;
		}
	}

	void Start()
	{
		GameSettings.PatchNewVersion();
		GameInfo.SetLastVersionRun();

		// A mission or patrol may end paused or time-compressed; the menu starts the game afresh.
		GameSettings.Instance.m_timeScale = 1f;
		GameSettings.Instance.Unpause();

		m_mode = Mode.Main;
		ShowMenu(false);
	}

	protected override void BuildItems()
	{
		switch(m_mode)
		{
		case Mode.Main:
			AddButton("Play", delegate { SetMode(Mode.Play); });
			AddButton("Tutorial", delegate { Launch(GameSettings.e_GameType.Tutorial, "Tutorial"); });
			AddButton("Settings", delegate { SetMode(Mode.Settings); });
			break;
		case Mode.Play:
			AddButton("Random Mission", delegate { PickDifficulty(GameSettings.e_GameType.RandomMission, Purchasing.RANDOM_MISSION); });
			AddButton("War Patrol", delegate { PickDifficulty(GameSettings.e_GameType.Patrol, Purchasing.WAR_PATROL); });
			AddButton("Challenges", ChallengeMenu.Show);
			AddButton("High Scores", delegate { StartCoroutine(ShowHighScores()); });
			AddButton("Store", GUIPurchasing.Show);
			AddButton("Back", Back);
			break;
		case Mode.Difficulty:
			int progress = GameSettings.GetProgress(m_gameType);
			for(int i = 0; i <= (int)GameSettings.e_Difficulty.Custom && i <= progress; i++)
			{
				GameSettings.e_Difficulty difficulty = (GameSettings.e_Difficulty)i;
				AddButton(difficulty.ToString(), delegate {
					GameSettings.Difficulty = difficulty;
					Launch(m_gameType, m_gameType == GameSettings.e_GameType.Patrol ? "Patrol" : "RandomMission");
				});
			}
			AddButton("Back", Back);
			break;
		case Mode.Settings:
			AddSlider("Volume", GameSettings.Instance.m_volume, delegate(float volume) {
				GameSettings.SetVolume(volume);
				GameSettings.SaveSettings();
			});
			AddButton("Factory Reset", delegate { StartCoroutine(FactoryReset()); });
			AddButton("Back", Back);
			break;
		}
	}

	void SetMode(Mode mode)
	{
		m_mode = mode;
		Rebuild();
	}

	/// <summary>
	/// Escape and the Back items: up one level; with the store open, closes it.
	/// </summary>
	public void Back()
	{
		if(!m_showMenu)
		{
			if(GUIPurchasing.Instance.gameObject.activeSelf)
				GUIPurchasing.Instance.CloseButtonClicked();
			return;
		}
		if(m_mode == Mode.Difficulty)
			SetMode(Mode.Play);
		else if(m_mode != Mode.Main)
			SetMode(Mode.Main);
	}

	/// <summary>
	/// A mode that isn't bought opens the store instead.
	/// </summary>
	void PickDifficulty(GameSettings.e_GameType gameType, string sku)
	{
		if(!Purchasing.SKUPurchased(sku))
		{
			GUIPurchasing.Show();
			return;
		}
		m_gameType = gameType;
		SetMode(Mode.Difficulty);
	}

	void Launch(GameSettings.e_GameType gameType, string level)
	{
		// a patrol left from an earlier game
		GameObject patrol = GameObject.Find("Patrol");
		if(patrol) Destroy(patrol);

		GameSettings.SetGameType(gameType);
		GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Random;
		GameSettings.Instance.m_lightRig = Lighting.e_LightRig.Random;
		GameSettings.Instance.m_startSubmerged = true;
		CloseMenu(false);
		LoadingScreen.loadLevel(level, 1f);
	}

	/// <summary>
	/// This device's patrol scores on the current difficulty, until closed.
	/// </summary>
	IEnumerator ShowHighScores()
	{
		CloseMenu(false);
		yield return StartCoroutine(Highscores.Instance.Show(Highscores.e_Mode.Local, GameSettings.Difficulty, GameSettings.e_GameType.Patrol, 0, 0, 0));
		ShowMenu(false);
	}

	IEnumerator FactoryReset()
	{
		CloseMenu(false);
		yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Erase all progress, scores and settings?", "Menu"));
		if(GUIYesNoBox.Instance.m_response)
		{
			yield return StartCoroutine(GameSettings.Instance.FactoryReset());
			GameSettings.SetVolume(1f);
		}
		ShowMenu(false);
	}
}
