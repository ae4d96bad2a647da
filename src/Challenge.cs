/*
 * Holds one challenge's settings and builds its completion message. The message holds the time
 * taken and how it compares with the stored best for the current difficulty.
 */
using UnityEngine;

public class Challenge : MonoBehaviour {
	public int index;
	public string name;
	public string type;
	public string description;
	public Sprite image;
	public Lighting.e_TimeOfDay timeOfDay;
	public Lighting.e_LightRig lightRig;
	public bool startSubmerged;
	public int torpedoCount = -1;
	public int shellCount = -1;
	public int decoyCount = -1;
	
	public override string ToString ()
	{
		return  index.ToString() + ": " + name;
	}

	public string GetResultsString(float time)
	{
		string results = string.Empty;

		results += Colors.ColorToHex(Color.cyan) + "challenge " + index + " complete!\n";

		results += GameStats.GetStatsRow("Completion time", Clock.TimeToString(time, true), false);
		
		float bestTime = Highscores.GetChallengeBestTime(index, GameSettings.Difficulty);
		// A stored best of 0 counts as no best yet.
		if(bestTime == 0f || time < bestTime)
		{
			results += "\nThis is your new best time on "
					+ GameSettings.Difficulty.ToString() + " difficulty!\n";
		}
		
		// With a best of 90 and a time of 75, the message adds the old best and a margin of 15
		// seconds.
		if(bestTime > 0f && time < bestTime)
		{
			results += "beating your previous best time of " + Clock.TimeToString(bestTime, true) + "\n";
			results += "by " + Clock.TimeToString(bestTime - time, true) + ".\n";
		}
		
		return results;
	}
}
