using UnityEngine;

public static class ErrorHandler
{
	/// <summary>
	/// Tells the player a save file could not be written; the box closes on OK.
	/// </summary>
	public static void ShowWriteErrorMessage(string message)
	{
		Debug.LogError("Write error: " + message);
		GUIInfoBox box = GUIInfoBox.Instance;
		box.StartCoroutine(box.Display(Colors.ColorToHex(Color.red) + "Unable to save game data.\n"
			+ Colors.ColorToHex(Color.white) + message));
	}
}
