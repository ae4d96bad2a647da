using UnityEngine;
using System.Collections;

public static class Notifications
{
	public static float m_warningTime = 3f;

	/// <summary>
	/// Drops time compression and shows the warning in the info box (no OK button) for a few real
	/// seconds. A box already open (a question or a message waiting for OK) is left alone.
	/// </summary>
	public static void WarnPlayer(string title, string message)
	{
		Debug.Log("Warning: " + title + " " + message);
		GameSettings.ResetTimeScale();
		if(GUIInfoBox.IsOpen)
			return;

		string text = Colors.ColorToHex(Color.red) + title + "\n" + Colors.ColorToHex(Color.white) + message;
		GUIInfoBox box = GUIInfoBox.Instance;
		box.StartCoroutine(ShowWarning(box, text));
	}

	static IEnumerator ShowWarning(GUIInfoBox box, string text)
	{
		box.Show(text, false);
		yield return box.StartCoroutine(Extensions.WaitForSeconds(m_warningTime));
		// Another message may have taken the box meanwhile.
		if(box.m_textString == text)
			box.Close();
	}
}
