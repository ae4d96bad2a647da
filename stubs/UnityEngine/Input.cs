// Stand-in for the engine's Input: states the host sets (Host.SetAxis/SetButton/SetKey/SetMouseButton...);
// the Down/Up queries are true during the one frame after the state changed. An axis away from 0 also
// holds the button of the same name, as an axis's keys do. GetAxis moves toward the value the host set at
// 3 units a second, snapping to 0 when reversed (the engine's keyboard axes), so it still reads the old sign in the frame a key is let go;
// axes named "Mouse ..." are raw deltas, read as set, unsmoothed; GetAxisRaw gives the set value at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// held states keyed by button name (string), KeyCode or mouse button (int)
		internal static Dictionary<object, bool> s_held = new Dictionary<object, bool>();
		internal static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Dictionary<string, float> s_smoothed = new Dictionary<string, float>();
		static HashSet<object> s_last = new HashSet<object>();
		static HashSet<object> s_down = new HashSet<object>();
		static HashSet<object> s_up = new HashSet<object>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get; internal set; }

		static bool Held(object key)
		{
			bool held;
			float axis;
			return (s_held.TryGetValue(key, out held) && held) || (key is string && s_axes.TryGetValue((string)key, out axis) && axis != 0);
		}

		/// <summary>Works out the edges for the frame that starts.</summary>
		internal static void BeginFrame()
		{
			var now = new HashSet<object>();
			foreach (object k in s_held.Keys) if (Held(k)) now.Add(k);
			foreach (string k in s_axes.Keys) if (Held(k)) now.Add(k);
			s_down = new HashSet<object>(now);
			s_down.ExceptWith(s_last);
			s_up = new HashSet<object>(s_last);
			s_up.ExceptWith(now);
			s_last = now;
			foreach (string k in s_axes.Keys)
				s_smoothed[k] = Mathf.MoveTowards(GetAxis(k) * s_axes[k] < 0f ? 0f : GetAxis(k), s_axes[k], 3f * Host.FrameTime);
		}

		internal static void Clear()
		{
			s_held.Clear();
			s_axes.Clear();
			s_smoothed.Clear();
			s_last.Clear();
			s_down.Clear();
			s_up.Clear();
			mousePosition = Vector3.zero;
			touchCount = 0;
		}

		public static float GetAxis(string axisName) { float v; return axisName.StartsWith("Mouse ") ? GetAxisRaw(axisName) : s_smoothed.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return Held(buttonName); }
		public static bool GetButtonDown(string buttonName) { return s_down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return s_up.Contains(buttonName); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return Held(button); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains(button); }
	}
}
