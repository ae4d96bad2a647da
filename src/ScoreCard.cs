using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The ships sunk (in an encounter by name, on a patrol by day); the score is their total tonnage.
/// ShowScoreSheet shows them until CloseScoreSheet.
/// </summary>
public class ScoreCard : MonoBehaviour
{
	public class ScoreShip
	{
		public string name;		// the ship's name, or the patrol day it was sunk on
		public string type;
		public int tonnage;

		public ScoreShip(string name, string type, int tonnage)
		{
			this.name = name;
			this.type = type;
			this.tonnage = tonnage;
		}
	}

	public List<ScoreShip> m_shipsSunk = new List<ScoreShip>();

	bool m_open;
	string m_title;
	string m_column1Header;

	public static float m_rowHeight = 22f;
	public static Vector2 m_size = new Vector2(600, 400);

	private static ScoreCard instance;
	/// <summary>
	/// Uses the "ScoreCard" object if found, otherwise makes one; it belongs to the level, so each
	/// encounter starts with no ships sunk.
	/// </summary>
	public static ScoreCard Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("ScoreCard");
				if (obj)
				{
					instance = obj.GetComponent<ScoreCard>();
				}
				if (instance == null)
				{
					obj = new GameObject("ScoreCard");
					instance = obj.AddComponent<ScoreCard>();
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
	/// Asking never creates the score card.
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

	/// <summary>
	/// Scores a ship that has just sunk.
	/// </summary>
	public static void AddShip(ShipInfo shipInfo)
	{
		AddShip(new ScoreShip(shipInfo.GetDisplayName(), shipInfo.Type.ToString(), shipInfo.Displacement));
	}

	public static void AddShip(ScoreShip ship)
	{
		Instance.m_shipsSunk.Add(ship);
	}

	public static int GetTotalScore()
	{
		int score = 0;
		foreach (ScoreShip ship in Instance.m_shipsSunk)
			score += ship.tonnage;
		return score;
	}

	/// <summary>
	/// Coroutine that shows the sheet and ends once it is closed.
	/// </summary>
	public IEnumerator ShowScoreSheet(string title, string column1Header)
	{
		m_title = title;
		m_column1Header = column1Header;
		m_open = true;

		while (m_open)
			yield return 0;
	}

	public void CloseScoreSheet()
	{
		m_open = false;
	}

	void OnGUI()
	{
		if (!m_open)
			return;

		float x = (Screen.width - m_size.x) / 2;
		float y = (Screen.height - m_size.y) / 2;
		float col = m_size.x / 3;

		GUI.contentColor = Color.cyan;
		GUI.Label(new Rect(x, y, m_size.x, m_rowHeight), m_title);
		y += m_rowHeight * 1.5f;

		GUI.contentColor = Color.yellow;
		GUI.Label(new Rect(x, y, col, m_rowHeight), m_column1Header);
		GUI.Label(new Rect(x + col, y, col, m_rowHeight), "Type");
		GUI.Label(new Rect(x + col * 2, y, col, m_rowHeight), "Tonnage");
		y += m_rowHeight;

		GUI.contentColor = Color.white;
		foreach (ScoreShip ship in m_shipsSunk)
		{
			GUI.Label(new Rect(x, y, col, m_rowHeight), ship.name);
			GUI.Label(new Rect(x + col, y, col, m_rowHeight), ship.type);
			GUI.Label(new Rect(x + col * 2, y, col, m_rowHeight), ship.tonnage.ToString("N0"));
			y += m_rowHeight;
		}

		GUI.contentColor = Color.yellow;
		GUI.Label(new Rect(x, y + m_rowHeight * 0.5f, m_size.x, m_rowHeight),
			"Ships sunk: " + m_shipsSunk.Count + "   Total score: " + GetTotalScore().ToString("N0"));
		GUI.contentColor = Color.white;

		if (GUI.Button(new Rect(x + (m_size.x - 120) / 2, y + m_rowHeight * 2, 120, 30), "Continue"))
			CloseScoreSheet();
	}
}
