// Stand-in for the engine's GameObject: components, activity, tags, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true;
		internal bool m_outside;	// a prefab or resource root: no part of the level
		internal bool m_keep;		// DontDestroyOnLoad

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Host.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }

		/// <summary>Active itself and through all its parents.</summary>
		public bool activeInHierarchy
		{
			get {
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_active) return false;
				return true;
			}
		}

		/// <summary>Active in the level: not destroyed, active in the hierarchy and not under a prefab root.</summary>
		internal bool IsLive { get { return !m_destroyed && activeInHierarchy && !m_transform.Root.m_gameObject.m_outside; } }

		public void SetActive(bool value)
		{
			m_active = value;
			if (value) Host.Wake(this);
			else Host.StopDeadCoroutines();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				Host.s_behaviours.Add(b);
				if (IsLive) Host.WakeOne(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			if (includeInactive || activeInHierarchy) Gather(this, includeInactive, found);
			return found.ToArray();
		}
		static void Gather<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.m_active) return;
			foreach (Component c in go.m_components) if (c is T) found.Add((T)(object)c);
			foreach (Transform child in go.m_transform.m_children) Gather(child.m_gameObject, includeInactive, found);
		}

		/// <summary>Calls the parameterless method of that name (private too) on each script; an IEnumerator result runs as a coroutine.</summary>
		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour && Host.Send((MonoBehaviour)c, methodName)) received = true;
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active level object of that name, or at the end of an "a/b" path ("/a/b": a is a root).</summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			string rest = string.Join("/", parts, 1, parts.Length - 1);
			foreach (GameObject g in Host.s_objects) {
				if (g.m_name != parts[0] || !g.IsLive || (rooted && g.m_transform.m_parent != null)) continue;
				if (parts.Length == 1) return g;
				Transform t = g.m_transform.FindChild(rest);
				if (t != null && t.m_gameObject.IsLive) return t.m_gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.s_objects.FindAll(g => g.tag == tag && g.IsLive).ToArray();
		}
	}
}
