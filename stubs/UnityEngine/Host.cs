// Stand-in for the engine's player loop: the world of objects, the frame loop, level loading, and the
// Host API through which a host program or a test plays the engine's part (frames, input, levels, assets)
// and sees what the GUI drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Unscaled seconds of one frame.</summary>
		public static float FrameTime = 0.02f;
		/// <summary>Builds a level's objects; called by a level load after what is not kept is destroyed.</summary>
		public static Action<string> LevelBuilder;
		/// <summary>Every line of Debug.Log/LogError and print.</summary>
		public static List<string> Log = new List<string>();
		/// <summary>Where log lines are also written; null = silent.</summary>
		public static TextWriter LogOut = Console.Out;
		/// <summary>The GUI labels and buttons the last frame drew, in order: "label TEXT" or "button CAPTION".</summary>
		public static List<string> GUIDrawn = new List<string>();
		public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Object> s_pendingDestroy = new List<Object>();
		internal static string s_pendingLevel;
		internal static string s_level = "";
		internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		internal static HashSet<string> s_clicks = new HashSet<string>();
		static HashSet<string> s_pendingClicks = new HashSet<string>();
		static List<MonoBehaviour> s_heldAwake;		// not null while a level builder runs
		static bool s_inFrame;
		static List<Action> s_resetHooks = new List<Action>();
		static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		// ---- The host API ----

		/// <summary>Ends the play session: OnApplicationQuit to every live script, then an empty world at time 0.</summary>
		public static void Reset()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_destroyed && !b.m_gameObject.m_transform.Root.m_gameObject.m_outside) Send(b, "OnApplicationQuit");
			foreach (GameObject g in s_objects) {
				g.m_destroyed = true;
				foreach (Component c in g.m_components) c.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_pendingDestroy.Clear();
			s_resources.Clear();
			s_clicks.Clear();
			s_pendingClicks.Clear();
			GUIDrawn.Clear();
			s_pendingLevel = null;
			s_heldAwake = null;
			s_inFrame = false;
			s_level = "";
			Log.Clear();
			Input.Clear();
			Time.Clear();
			foreach (Action hook in s_resetHooks.ToArray()) hook();
		}

		public static void AddResetHook(Action hook) { s_resetHooks.Add(hook); }

		/// <summary>Loads a level now, from outside a frame.</summary>
		public static void LoadLevel(string name) { DoLoadLevel(name); }

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }

		/// <summary>Steps frames until that much unscaled time has passed.</summary>
		public static void Run(float seconds) { Step((int)Math.Ceiling(seconds / FrameTime - 0.001)); }

		public static void SetAxis(string name, float value) { Input.s_axes[name] = value; }
		public static void SetButton(string name, bool held) { Input.s_held[name] = held; }
		public static void SetKey(KeyCode key, bool held) { Input.s_held[key] = held; }
		public static void SetMouseButton(int button, bool held) { Input.s_held[button] = held; }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void SetTouchCount(int count) { Input.touchCount = count; }

		/// <summary>GUI.Button with this caption returns true during the next frame.</summary>
		public static void ClickGUI(string caption) { s_pendingClicks.Add(caption); }

		/// <summary>A GameObject outside the level: not found, not run, no Awake, until Instantiate copies it in.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_outside = true;
			return go;
		}

		/// <summary>Resources.Load(name, type) returns the asset; a GameObject asset stands outside the level.</summary>
		public static void Register(string name, Object asset)
		{
			if (asset is GameObject) ((GameObject)asset).m_outside = true;
			s_resources[name] = asset;
		}

		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

		// ---- The frame loop ----

		static void Frame()
		{
			s_inFrame = true;
			Input.BeginFrame();
			HashSet<string> clicks = s_clicks;
			s_clicks = s_pendingClicks;
			s_pendingClicks = clicks;
			foreach (MonoBehaviour b in s_behaviours.ToArray()) {
				if (b.m_started || !b.m_awoken || !b.m_enabled || !b.m_gameObject.IsLive) continue;
				b.m_started = true;
				Send(b, "Start");
			}
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			GUIDrawn.Clear();
			Broadcast("OnGUI");
			Broadcast("OnRenderObject");
			ProcessDestroys();
			if (s_pendingLevel != null) {
				string level = s_pendingLevel;
				s_pendingLevel = null;
				DoLoadLevel(level);
			}
			s_clicks.Clear();
			Time.Advance();
			s_inFrame = false;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray()) {
				if (!b.m_started || b.m_destroyed || !b.m_enabled || !b.m_gameObject.IsLive) continue;
				MethodInfo m = FindMethod(b.GetType(), message);
				if (m != null) Call(b, m);
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_coroutines.ToArray()) {
				if (c.m_done) continue;
				if (!OwnerLive(c.m_owner)) { c.m_done = true; continue; }
				if (Time.s_frameCount <= c.m_yieldFrame) continue;
				object w = c.m_wait;
				if (w is WaitForSeconds && Time.s_time < c.m_resumeAt - 1e-6) continue;
				if (w is Coroutine && !((Coroutine)w).m_done) continue;
				if (w is WWW) ((WWW)w).m_task.Wait();	// the frame clock stands still while the request runs
				Resume(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		/// <summary>Steps a coroutine; when it ends, those yielding it go on in the same frame.</summary>
		static void Resume(Coroutine c)
		{
			if (StepRoutine(c)) return;
			foreach (Coroutine w in s_coroutines.ToArray())
				if (w.m_wait == c && !w.m_done && OwnerLive(w.m_owner)) Resume(w);
		}

		static bool OwnerLive(MonoBehaviour b) { return !b.m_destroyed && (b.m_gameObject == null || b.m_gameObject.IsLive); }

		/// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
		internal static bool StepRoutine(Coroutine c)
		{
			try {
				if (!c.m_routine.MoveNext()) { c.m_done = true; return false; }
			} catch (Exception e) {
				Debug.LogError("Exception: " + e);
				c.m_done = true;
				return false;
			}
			c.m_wait = c.m_routine.Current;
			c.m_yieldFrame = s_inFrame ? Time.s_frameCount : Time.s_frameCount - 1;
			if (c.m_wait is WaitForSeconds) c.m_resumeAt = Time.s_time + ((WaitForSeconds)c.m_wait).m_seconds;
			return true;
		}

		/// <summary>Coroutines stop when their object is deactivated or destroyed.</summary>
		internal static void StopDeadCoroutines()
		{
			foreach (Coroutine c in s_coroutines) if (!OwnerLive(c.m_owner)) c.m_done = true;
		}

		static void ProcessDestroys()
		{
			if (s_pendingDestroy.Count == 0) return;
			foreach (Object o in s_pendingDestroy.ToArray()) {
				GameObject go = o as GameObject;
				Component c = o as Component;
				if (go != null) {
					if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
					MarkDestroyed(go);
				} else if (c != null && !(c is Transform)) {
					if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
					c.m_destroyed = true;
				} else if (c == null) {
					o.m_destroyed = true;
				}
			}
			s_pendingDestroy.Clear();
			Sweep();
		}

		/// <summary>Forgets destroyed objects and scripts and stops their coroutines.</summary>
		static void Sweep()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			StopDeadCoroutines();
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components) c.m_destroyed = true;
			foreach (Transform child in go.m_transform.m_children) MarkDestroyed(child.m_gameObject);
		}

		/// <summary>Destroys the level's objects not kept by DontDestroyOnLoad, builds the new level, then runs the held Awakes.</summary>
		static void DoLoadLevel(string name)
		{
			ProcessDestroys();
			foreach (GameObject g in s_objects)
				if (g.m_transform.m_parent == null && !g.m_outside && !g.m_keep) MarkDestroyed(g);
			Sweep();
			s_coroutines.RemoveAll(c => c.m_done);
			s_level = name;
			Time.s_levelTime = 0;
			List<MonoBehaviour> held = s_heldAwake = new List<MonoBehaviour>();
			try {
				if (LevelBuilder != null) LevelBuilder(name);
			} finally {
				s_heldAwake = null;
			}
			foreach (MonoBehaviour b in held)
				if (!b.m_destroyed && b.m_gameObject.IsLive) WakeOne(b);
			ProcessDestroys();
		}

		// ---- Messages ----

		/// <summary>Awake for every script not yet awake on the object and its active children, when it is live in the level.</summary>
		internal static void Wake(GameObject go)
		{
			if (go.IsLive) WakeTree(go);
		}
		static void WakeTree(GameObject go)
		{
			if (!go.m_active) return;
			foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour) WakeOne((MonoBehaviour)c);
			foreach (Transform child in go.m_transform.m_children.ToArray()) WakeTree(child.m_gameObject);
		}
		internal static void WakeOne(MonoBehaviour b)
		{
			if (b.m_awoken || b.m_destroyed) return;
			if (s_heldAwake != null) { s_heldAwake.Add(b); return; }
			b.m_awoken = true;
			Send(b, "Awake");
		}

		/// <summary>Calls the parameterless method of that name if the script has one; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Send(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return false;
			IEnumerator routine = Call(b, m) as IEnumerator;
			if (routine != null) b.StartCoroutine(routine);
			return true;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo m;
			if (s_methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			s_methods[(type, name)] = m;
			return m;
		}

		/// <summary>An exception in a script is logged and play goes on, as in the engine.</summary>
		static object Call(MonoBehaviour b, MethodInfo m)
		{
			try {
				return m.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogError("Exception: " + e.InnerException);
				return null;
			}
		}

		internal static void Write(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Log.Add(line);
			if (LogOut != null) LogOut.WriteLine(line);
		}
	}
}
