// Stand-in for the engine's coroutine yield types (the frame loop in Host resumes them).
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal object m_wait;			// what the last yield returned
		internal int m_yieldFrame;		// the frame of that yield: resumes in a later one
		internal double m_resumeAt;		// scaled time a WaitForSeconds ends
		internal bool m_done;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner) { m_routine = routine; m_owner = owner; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
}
