// Stand-in for the engine's ParticleSystem: nothing is drawn, but particles are counted. While playing with
// emission on, it emits emissionRate particles a second (scaled time); each lives startLifetime seconds.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// A stretch of steady emission: Rate a second from Start to End.
		struct Span
		{
			public float Start, End, Rate;
			public Span(float start, float end, float rate) { Start = start; End = end; Rate = rate; }
		}

		float m_emissionRate = 10f;
		bool m_enableEmission = true;
		bool m_playing = true;
		float m_lastTime = Time.time;
		List<Span> m_spans = new List<Span>();
		// Instantiate gives the copy its own new list but this field another one, so a mismatch marks a fresh
		// copy, which starts with no particles, as a new system does.
		object m_spansOf;

		public ParticleSystem() { m_spansOf = m_spans; }

		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public int maxParticles = 1000;

		public float emissionRate { get { return m_emissionRate; } set { Advance(); m_emissionRate = value; } }
		public bool enableEmission { get { return m_enableEmission; } set { Advance(); m_enableEmission = value; } }
		public bool isPlaying { get { return m_playing; } }

		/// <summary>Particles emitted less than startLifetime ago.</summary>
		public int particleCount
		{
			get
			{
				Advance();
				float now = Time.time, born = now - startLifetime, count = 0f;
				foreach (Span s in m_spans)
					count += s.Rate * Mathf.Max(0f, s.End - Mathf.Max(s.Start, born));
				return Mathf.Min((int)(count + 0.001f), maxParticles);
			}
		}

		public void Play() { Advance(); m_playing = true; }
		public void Stop() { Advance(); m_playing = false; }
		public void Clear() { Advance(); m_spans.Clear(); }

		// Records the emission since the last call and drops what has all died.
		void Advance()
		{
			float now = Time.time;
			if (!ReferenceEquals(m_spansOf, m_spans))
			{
				m_spans.Clear();
				m_spansOf = m_spans;
				m_lastTime = now;
			}
			if (now < m_lastTime)
				m_lastTime = now;
			if (m_playing && m_enableEmission && now > m_lastTime)
				m_spans.Add(new Span(m_lastTime, now, m_emissionRate));
			m_lastTime = now;
			float born = now - startLifetime;
			m_spans.RemoveAll(s => s.End <= born);
		}
	}
}
