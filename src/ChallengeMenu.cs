/*
 * Runs the challenge browser, found by object name the first time Instance is read. Start caches
 * the UI children and hides them, so it must run before Show. Show closes the main menu, rebuilds
 * the unlocked list and displays entry 1. Stick input or buttons page through entries. Select
 * opens the difficulty panel, whose buttons launch the chosen challenge's scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeMenu : MonoBehaviour {
	public Challenge[] m_allChallenges;
	public const int ChallengeCount = 3;
	public List<Challenge> m_unlockedChallenges;
	
	public int m_displayIndex = 0;
	private Challenge m_currentChallenge;

	public GameObject m_uiObject;

	private tk2dTextMesh m_titleText;
	private tk2dTextMesh m_typeText;
	private tk2dTextMesh m_descriptionText;
	private SpriteRenderer m_image;
	private GameObject m_nextButton;
	private GameObject m_backButton;

	/// <summary>
	/// Real time of the last stick reset or step, so paging works while the game is paused.
	/// </summary>
	private float m_xDebounce = 0;

	private GameObject m_difficultyMenu;
	private static ChallengeMenu instance;
	
	public static ChallengeMenu Instance { get {
		if(instance == null)
		{
			GameObject obj = GameObject.Find("ChallengeMenu");
			if(obj)
			{
				instance = obj.GetComponent<ChallengeMenu>();
			}
		}
		return instance; } }
	
	void Start()
	{
		m_uiObject = transform.FindChild("UI").gameObject;
		
		m_titleText = transform.FindChild("UI/Text/TitleText").GetComponent<tk2dTextMesh>();
		m_typeText = transform.FindChild("UI/Text/TypeText").GetComponent<tk2dTextMesh>();
		m_descriptionText = transform.FindChild("UI/Text/DescriptionText").GetComponent<tk2dTextMesh>();

		m_image = transform.FindChild("UI/Image").GetComponent<SpriteRenderer>();
		
		m_nextButton = transform.FindChild("UI/Buttons/NextButton").gameObject;
		m_backButton = transform.FindChild("UI/Buttons/BackButton").gameObject;

		m_difficultyMenu = transform.FindChild("UI/Difficulty").gameObject;
		m_difficultyMenu.SetActive(false);
		
		m_uiObject.SetActive(false);
	}

	public static void EnableChallenges()
	{
		Instance.m_unlockedChallenges = new List<Challenge>();
		Instance.m_unlockedChallenges.Add(Instance.m_allChallenges[0]);
		
		// Each extra challenge is checked on its own, so owning only the third gives the list [1,
		// 3], with the third shown as entry 2.
		if(Purchasing.SKUPurchased("com.ralvalia.crashdivelite.challenge02"))
		{
			Instance.m_unlockedChallenges.Add(Instance.m_allChallenges[1]);
		}
		if(Purchasing.SKUPurchased("com.ralvalia.crashdivelite.challenge03"))
		{
			Instance.m_unlockedChallenges.Add(Instance.m_allChallenges[2]);
		}
	}
	
	void Update()
	{
		if(IsOpen)
		{
			float debounceTime = 0.1f;
			
			float xAxis = Input.GetAxis("Menu Left/Right");
			float time = Time.realtimeSinceStartup;
			// reset debounce timer if stick is centered
			if(Mathf.Abs(xAxis) < 0.1f)
			{
				// While the stick is centred the stamp keeps resetting, so a step needs the stick
				// held past 0.1 s, and holding it repeats one step every 0.1 s.
				m_xDebounce = time;
			}
			if(time - m_xDebounce > debounceTime)
			{
				if(xAxis < 0)
				{
					PreviousChallenge();
				}
				else if(xAxis > 0)
				{
					NextChallenge();
				}
				if(xAxis != 0)
				{
					m_xDebounce = Time.realtimeSinceStartup;
				}
			}

			if(Input.GetButtonUp("Select"))
			{
				ShowDifficulty();
			}
		}
	}
	
	public static bool IsOpen
	{
		get {
			// Reads the cached field, not Instance, so it is false without searching for the
			// object until Instance has been used.
			if(instance == null) { return false; }
			return instance.m_uiObject.gameObject.activeSelf;
		}
	}
	public static bool DifficultySelectOpen
	{
		get {
			if(instance == null) { return false; }
			return instance.m_difficultyMenu.activeSelf;
		}
	}
	public static void Show()
	{
		MenuWrapper.Instance.CloseMenu(false);
		
		ChallengeMenu.EnableChallenges();
		ChallengeMenu.ShowChallenge(1);
	}
	
	public static void ShowChallenge(int index)
	{
		// The display index counts from 1 over the unlocked list only, and out-of-range values are
		// ignored.
		if(index > Instance.m_unlockedChallenges.Count
		|| index < 1)
		{
			return;
		}
		
		instance.m_displayIndex = index;
		instance.m_currentChallenge = instance.m_unlockedChallenges[index - 1];

		instance.m_titleText.text = "Challenge " + instance.m_currentChallenge.index + ": "
			+ instance.m_currentChallenge.name;
		instance.m_typeText.text = instance.m_currentChallenge.type;
		instance.m_descriptionText.text = instance.m_currentChallenge.description;

		// sprite
		instance.m_image.sprite = instance.m_currentChallenge.image;

		// next/prev options
		instance.m_nextButton.SetActive(index < instance.m_unlockedChallenges.Count);
		instance.m_backButton.SetActive(index > 1);
		
		instance.SetDifficultyMenu();

		// the ui main object
		instance.m_uiObject.SetActive(true);
	}
	
	public void NextChallenge()
	{
		ShowChallenge(m_displayIndex + 1);
	}
	public void PreviousChallenge()
	{
		ShowChallenge(m_displayIndex - 1);
	}
	
	public void Exit()
	{
		m_uiObject.SetActive(false);
		MenuWrapper.Instance.ShowMenu(false);
	}

	public void ShowDifficulty()
	{
		m_difficultyMenu.SetActive(true);
	}

	private void SetDifficultyMenu()
	{
		// Difficulty i is available when the saved progress is at least its enum value.
		int progress = GameSettings.GetProgress(GameSettings.e_GameType.Challenge, Instance.m_currentChallenge.index);
		
		for(int i = 0; i <= (int)GameSettings.e_Difficulty.Sim; i++)
		{
			bool unlocked = progress >= i;
			
			// Button and best-time children are named by the difficulty's integer value, from 0
			// through Sim.
			m_difficultyMenu.transform.FindChild("Buttons/"
			+ i.ToString()).gameObject.SetActive(unlocked);

			GameObject timeText = m_difficultyMenu.transform.FindChild("BestTimes/"
			                                                     + i.ToString()).gameObject;
			timeText.SetActive(unlocked);
			if(unlocked)
			{
				string time = Highscores.GetChallengeBestTimeString(Instance.m_currentChallenge.index,
				(GameSettings.e_Difficulty)i);
				timeText.GetComponent<tk2dTextMesh>().text = time;
			}
		}
	}
	
	public void CancelPlay()
	{
		m_difficultyMenu.SetActive(false);
	}
	
	void LaunchChallengeMission(GameSettings.e_Difficulty difficulty)
	{
		// kil patrol
		if(GameObject.Find("Patrol")) Destroy(GameObject.Find("Patrol"));
		
		// settings
		Time.timeScale = GameSettings.Instance.m_timeScale;

		// Difficulty and challenge are stored before loading, so the scene can read them.
		GameSettings.Difficulty = difficulty;
		
		GameSettings.SetChallenge(instance.m_currentChallenge);

		// "D2" pads the index, so challenge 3 loads the scene "Challenge03".
		LoadingScreen.loadLevel("Challenge" + instance.m_currentChallenge.index.ToString("D2")
								, 1f);
	}
	public void PlayChallengeEasyClicked()
	{
		LaunchChallengeMission(GameSettings.e_Difficulty.Easy);
	}
	public void PlayChallengeMediumClicked()
	{
		LaunchChallengeMission(GameSettings.e_Difficulty.Medium);
	}
	public void PlayChallengeHardClicked()
	{
		LaunchChallengeMission(GameSettings.e_Difficulty.Hard);
	}

	public void PlayChallengeSimClicked()
	{
		LaunchChallengeMission(GameSettings.e_Difficulty.Sim);
	}
}
