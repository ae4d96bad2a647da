using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a level after a delay in real time (it works while paused), showing "Loading..." and
/// holding the game in the Loading state meanwhile.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	string m_levelName;

	/// <summary>
	/// True in an encounter level (random mission, challenge or tutorial): everything but the main
	/// menu and the patrol map.
	/// </summary>
	public static bool CombatLevelLoaded
	{
		get
		{
			string level = Application.loadedLevelName;
			return level != "Wrapper" && level != "Patrol";
		}
	}

	public static void loadLevel(string levelName)
	{
		loadLevel(levelName, 0f);
	}

	public static void loadLevel(string levelName, float delay)
	{
		GameState.State = GameState.e_GameState.Loading;
		LoadingScreen screen = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
		screen.m_levelName = levelName;
		screen.StartCoroutine(screen.Load(delay));
	}

	IEnumerator Load(float delay)
	{
		yield return StartCoroutine(Extensions.WaitForSeconds(delay));
		Debug.Log("Loading level " + m_levelName);
		// Each encounter times itself from zero (challenge times, patrol progress).
		GameSettings.Instance.m_missionTime = 0;
		Application.LoadLevel(m_levelName);
	}

	void OnGUI()
	{
		GUI.Label(new Rect(Screen.width / 2f - 60f, Screen.height / 2f - 12f, 120f, 24f), "Loading...");
	}
}
