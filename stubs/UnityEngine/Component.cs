// Stand-in for the engine's Component, Behaviour and MonoBehaviour (scripts, coroutines).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.m_transform; } }
		public override string name
		{
			get { return m_gameObject == null ? m_name : m_gameObject.name; }
			set { if (m_gameObject == null) m_name = value; else m_gameObject.name = value; }
		}
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		/// <summary>
		/// This stub only stores the flag, while Unity also sends OnEnable or OnDisable when the
		/// flag changes on an active object.
		/// </summary>
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine, this);
			if (Host.StepRoutine(c)) Host.s_coroutines.Add(c);
			return c;
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
