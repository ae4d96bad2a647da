/*
 * Shows the convoy encounter time on clock hands and a text label, refreshed once per second. Its
 * static formatters turn seconds into an hh:mm:ss string, and Challenge uses them for results.
 */
using UnityEngine;

public class Clock : MonoBehaviour {
	private const float m_clockUpdateInterval = 1f;
	/// <summary>
	/// Starting at the interval delays the first refresh by one second.
	/// </summary>
	private float m_lastClockUpdate = m_clockUpdateInterval;

	private Transform m_hoursHand;
	private Transform m_minutesHand;
	private Transform m_secondsHand;
	private tk2dTextMesh m_timeText;
	
	// Use this for initialization
	void Start () {
		m_minutesHand = transform.FindChild("Minutes");
		m_secondsHand = transform.FindChild("Seconds");
		
		m_timeText = transform.FindChild("Time").GetComponent<tk2dTextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		ClockUpdate(Convoy.Instance.m_encounterTime);
	}
	
	private void ClockUpdate(float time) {
		m_lastClockUpdate -= Time.deltaTime;
		if(m_lastClockUpdate > 0f) return;
		m_lastClockUpdate = m_clockUpdateInterval;
		
		// Whole seconds, so the display never shows fractions.
		time = Mathf.RoundToInt(time);
		
		Vector3 vTime = secondsToTimeSegments(time);

		Vector3 rotation = new Vector3(0f, 180f, 0f);
		// Six degrees per second or minute; the 180 Y rotation is kept on both hands.
		rotation.z = vTime.z * (360f/60f);
		m_secondsHand.localEulerAngles = rotation;
		rotation.z = vTime.y * (360f/60f);
		m_minutesHand.localEulerAngles = rotation;
		
		m_timeText.text = TimeToString(vTime);
	}

	
	private static Vector3 secondsToTimeSegments(float time)
	{
		float seconds = Mathf.Repeat(time, 60f);
		// Minutes wrap at 60 but hours do not: 3725 seconds gives 1, 2, 5, or "01:02:05".
		int minutes = (int)Mathf.Repeat(time / 60f, 60f);
		int hours = (int)(time / 3600f);
		
		return new Vector3(hours, minutes, seconds);
	}

	public static string TimeToString (Vector3 vTime, bool decimalSeconds)
	{
		string time = vTime.x.ToString("00") + ":" + vTime.y.ToString("00") + ":";
		// With decimals, 5.5 seconds shows as "05.50".
		if(decimalSeconds) time += vTime.z.ToString("00.00");
		else time += vTime.z.ToString("00");
		
		return time;
	}
	public static string TimeToString (Vector3 vTime)
	{
		return TimeToString(vTime, false);
	}

	public static string TimeToString(float time, bool decimalSeconds)
	{
		Vector3 vTime = secondsToTimeSegments(time);
		return TimeToString(vTime, decimalSeconds);
	}
	public static string TimeToString(float time)
	{
		return TimeToString(time, false);
	}
}
