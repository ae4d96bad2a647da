using UnityEngine;
using System.Collections;

/// <summary>
/// The stats and leaderboard server's address and the connection to it. The address is a setting
/// on the "Database" object; every request is GetAddStatsURL() extended with "&amp;mode=...".
/// </summary>
public class Database : MonoBehaviour
{
	public string m_serverURL = string.Empty;	// base address of the stats server, ending in '/'
	public bool m_connected = false;

	private static Database instance;
	/// <summary>
	/// Uses the "Database" object if found, otherwise makes one (with no address, so it never
	/// connects).
	/// </summary>
	public static Database Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("Database");
				if (obj)
				{
					instance = obj.GetComponent<Database>();
				}
				if (instance == null)
				{
					obj = new GameObject("Database");
					instance = obj.AddComponent<Database>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Awake()
	{
		// kept across levels like GameStats, so the address is set once
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// The stats script's address with this device's id; callers append "&amp;mode=..." and their
	/// parameters.
	/// </summary>
	public static string GetAddStatsURL()
	{
		return Instance.m_serverURL + "stats?device=" + WWW.EscapeURL(Device.GUID);
	}

	public IEnumerator CheckNetworkConnection()
	{
		return CheckNetworkConnection(false);
	}

	/// <summary>
	/// Sets m_connected from the server's answer to "mode=check"; with showMessage a failure is
	/// reported in the info box, which waits for OK.
	/// </summary>
	public IEnumerator CheckNetworkConnection(bool showMessage)
	{
		WWW check = new WWW(GetAddStatsURL() + "&mode=check");
		yield return check;

		m_connected = (check.error == null && check.text.Trim() == "OK");

		if (!m_connected)
		{
			print("Could not connect to the stats server: " + (check.error != null ? check.error : check.text));
			if (showMessage)
			{
				yield return StartCoroutine(GUIInfoBox.Instance.Display("Could not connect to the server.\nPlease check your network connection."));
			}
		}
	}
}
