using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Small helpers: a real-time wait and list/transform extension methods.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Waits in real time, so it ends while the game is paused (Time.timeScale 0). Start it with
	/// StartCoroutine.
	/// </summary>
	public static IEnumerator WaitForSeconds(float seconds)
	{
		float endTime = Time.realtimeSinceStartup + seconds;
		while(Time.realtimeSinceStartup < endTime)
			yield return null;
	}

	/// <summary>
	/// Up to count different ints from range.x (included) to range.y (excluded), in random order.
	/// </summary>
	public static List<int> GetRandomInts(Vector2 range, int count)
	{
		List<int> values = new List<int>();
		for(int i = (int)range.x; i < (int)range.y; i++)
			values.Add(i);
		values.Shuffle();
		if(count < values.Count)
			values.RemoveRange(count, values.Count - count);
		return values;
	}

	public static void Shuffle<T>(this List<T> list)
	{
		for(int i = 0; i < list.Count; i++)
		{
			T tmp = list[i];
			int idx = Random.Range(0, list.Count);
			list[i] = list[idx];
			list[idx] = tmp;
		}
	}

	public static void SetLocalY(this Transform t, float y)
	{
		Vector3 pos = t.localPosition;
		pos.y = y;
		t.localPosition = pos;
	}
}
