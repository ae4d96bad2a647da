using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Local patrol scores and challenge best times (saved with ES2), the leaderboard's entry limits
/// from the stats server, and the high score list shown until hidden.
/// </summary>
public class Highscores : MonoBehaviour
{
	public enum e_Mode
	{
		Local,		// this device's patrol scores
		Network		// the stats server's leaderboard
	}

	public int m_minHighScore = 0;		// a score must beat this to make the leaderboard
	public float m_minBestTime = 0;		// a time must beat this; 0 = any time makes it

	public static int m_localListSize = 10;
	public static float m_rowHeight = 22f;
	public static Vector2 m_size = new Vector2(700, 500);

	bool m_open;
	string m_title;
	List<string[]> m_rows = new List<string[]>();
	int m_highlightRow = -1;

	private static Highscores instance;
	/// <summary>
	/// Uses the "Highscores" object if found, otherwise makes one.
	/// </summary>
	public static Highscores Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("Highscores");
				if (obj)
				{
					instance = obj.GetComponent<Highscores>();
				}
				if (instance == null)
				{
					obj = new GameObject("Highscores");
					instance = obj.AddComponent<Highscores>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// Asking never creates the list.
	/// </summary>
	public static bool IsOpen
	{
		get
		{
			if (instance == null)
				return false;
			return instance.m_open;
		}
	}

	public static void Hide()
	{
		if (instance != null)
			instance.m_open = false;
	}

	#region local scores
	static string ScoresKey(GameSettings.e_Difficulty difficulty)
	{
		return difficulty.ToString() + "_scores";
	}

	static string DatesKey(GameSettings.e_Difficulty difficulty)
	{
		return difficulty.ToString() + "_dates";
	}

	static string ChallengeTimeKey(int index, GameSettings.e_Difficulty difficulty)
	{
		return "ChallengeBestTime/" + index + "_" + difficulty.ToString();
	}

	static List<T> LoadList<T>(string key)
	{
		if (ES2.Exists(key))
			return ES2.LoadList<T>(key);
		return new List<T>();
	}

	/// <summary>
	/// Adds the score card's total to this difficulty's list, highest first, keeping the best
	/// m_localListSize with the date each was made.
	/// </summary>
	public static void SaveLocalPatrolScore()
	{
		int score = ScoreCard.GetTotalScore();
		if (score == 0)
			return;

		GameSettings.e_Difficulty difficulty = GameSettings.Difficulty;
		List<int> scores = LoadList<int>(ScoresKey(difficulty));
		List<string> dates = LoadList<string>(DatesKey(difficulty));

		int i = 0;
		while (i < scores.Count && scores[i] >= score)
			i++;
		if (i >= m_localListSize)
			return;

		scores.Insert(i, score);
		dates.Insert(i, DateTime.Now.ToString("yyyy-MM-dd"));
		if (scores.Count > m_localListSize)
		{
			scores.RemoveAt(m_localListSize);
			dates.RemoveAt(m_localListSize);
		}

		ES2.Save(scores, ScoresKey(difficulty));
		ES2.Save(dates, DatesKey(difficulty));
	}

	/// <summary>
	/// Keeps the time as the current challenge's best on this difficulty if it beats the stored one.
	/// </summary>
	public static void SaveLocalChallengeScore(float time)
	{
		int index = GameSettings.GetGameIndex();
		float bestTime = GetChallengeBestTime(index, GameSettings.Difficulty);

		if (bestTime == 0f || time < bestTime)
			ES2.Save(time, ChallengeTimeKey(index, GameSettings.Difficulty));
	}

	/// <summary>
	/// 0 when the challenge has no time yet on that difficulty.
	/// </summary>
	public static float GetChallengeBestTime(int index, GameSettings.e_Difficulty difficulty)
	{
		string key = ChallengeTimeKey(index, difficulty);
		if (ES2.Exists(key))
			return ES2.Load<float>(key);
		return 0f;
	}

	public static string GetChallengeBestTimeString(int index, GameSettings.e_Difficulty difficulty)
	{
		float bestTime = GetChallengeBestTime(index, difficulty);
		if (bestTime == 0f)
			return "--:--:--.--";
		return Clock.TimeToString(bestTime, true);
	}
	#endregion local scores

	#region leaderboard
	static string BoardQuery(GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex)
	{
		return "&difficulty=" + (int)difficulty + "&gametype=" + (int)gameType + "&gameindex=" + gameIndex;
	}

	/// <summary>
	/// Asks the server for the lowest score and slowest time still on this leaderboard (two
	/// lines); both stay 0, so anything qualifies, while the board has room or the server can't be
	/// reached.
	/// </summary>
	public IEnumerator GetMinLeaderboardScore(GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex)
	{
		m_minHighScore = 0;
		m_minBestTime = 0;

		WWW request = new WWW(Database.GetAddStatsURL() + "&mode=minscore" + BoardQuery(difficulty, gameType, gameIndex));
		yield return request;

		if (request.error != null)
		{
			print("There was an error getting the leaderboard limits: " + request.error);
			yield break;
		}

		string[] lines = request.text.Split('\n');
		int.TryParse(lines[0].Trim(), out m_minHighScore);
		if (lines.Length > 1)
			float.TryParse(lines[1].Trim(), out m_minBestTime);
	}

	/// <summary>
	/// Coroutine that shows a high score list and ends once it is hidden. Network mode lists the
	/// server's leaderboard and marks the entry of gameID; Local mode lists this device's patrol
	/// scores for the difficulty.
	/// </summary>
	public IEnumerator Show(e_Mode mode, GameSettings.e_Difficulty difficulty, GameSettings.e_GameType gameType, int gameIndex, int rank, int gameID)
	{
		m_rows = new List<string[]>();
		m_highlightRow = -1;
		bool timed = (gameType == GameSettings.e_GameType.Challenge);

		if (mode == e_Mode.Network)
		{
			m_title = difficulty.ToString() + " " + StringLib.CamelToSpaces(gameType.ToString()) + " Leaderboard";
			if (rank > 0)
				m_title += "   Your rank: " + rank;

			WWW request = new WWW(Database.GetAddStatsURL() + "&mode=list" + BoardQuery(difficulty, gameType, gameIndex));
			yield return request;

			if (request.error != null)
			{
				m_rows.Add(new string[] {string.Empty, "Could not load the leaderboard.", string.Empty});
			}
			else
			{
				// each line: rank, name, score, time, game id (tab separated)
				foreach (string line in request.text.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] fields = line.TrimEnd('\r').Split('\t');
					if (fields.Length < 5)
						continue;

					int score;
					int.TryParse(fields[2], out score);
					float time;
					float.TryParse(fields[3], out time);
					int id;
					int.TryParse(fields[4], out id);

					if (gameID > 0 && id == gameID)
						m_highlightRow = m_rows.Count;
					m_rows.Add(new string[] {fields[0], fields[1], timed ? Clock.TimeToString(time, true) : score.ToString("N0")});
				}
			}
		}
		else
		{
			m_title = difficulty.ToString() + " Patrol High Scores";

			List<int> scores = LoadList<int>(ScoresKey(difficulty));
			List<string> dates = LoadList<string>(DatesKey(difficulty));
			for (int i = 0; i < scores.Count; i++)
			{
				m_rows.Add(new string[] {(i + 1).ToString(), dates[i], scores[i].ToString("N0")});
			}
		}

		m_open = true;
		while (m_open)
			yield return 0;
	}

	void OnGUI()
	{
		if (!m_open)
			return;

		float x = (Screen.width - m_size.x) / 2;
		float y = (Screen.height - m_size.y) / 2;
		float[] columns = {0f, 0.15f, 0.7f};

		GUI.contentColor = Color.cyan;
		GUI.Label(new Rect(x, y, m_size.x, m_rowHeight), m_title);
		y += m_rowHeight * 1.5f;

		for (int row = 0; row < m_rows.Count; row++)
		{
			GUI.contentColor = (row == m_highlightRow) ? Color.yellow : Color.white;
			for (int c = 0; c < columns.Length && c < m_rows[row].Length; c++)
			{
				GUI.Label(new Rect(x + columns[c] * m_size.x, y, m_size.x * 0.55f, m_rowHeight), m_rows[row][c]);
			}
			y += m_rowHeight;
		}
		GUI.contentColor = Color.white;

		if (GUI.Button(new Rect(x + (m_size.x - 120) / 2, y + m_rowHeight, 120, 30), "Close"))
			Hide();
	}
	#endregion leaderboard
}
