// Stand-in for the engine's audio: AudioClip, AudioSource and AudioListener. Nothing is heard; a source keeps
// its play position in unscaled time and stops at the end of a clip that does not loop.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		bool m_paused;
		float m_startClock;
		float m_pausedTime;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		float Elapsed
		{
			get { return m_paused ? m_pausedTime : Time.realtimeSinceStartup - m_startClock; }
		}

		/// <summary>Play position in seconds within the clip.</summary>
		public float time
		{
			get
			{
				float length = clip != null ? clip.length : 0f;
				if (!m_playing && !m_paused)
					return 0f;
				float t = Elapsed;
				if (loop && length > 0f)
					return Mathf.Repeat(t, length);
				return Mathf.Min(t, length);
			}
			set
			{
				m_pausedTime = value;
				m_startClock = Time.realtimeSinceStartup - value;
			}
		}

		public bool isPlaying
		{
			get { return m_playing && !m_paused && clip != null && (loop || Elapsed < clip.length); }
		}

		public void Play()
		{
			m_playing = true;
			m_paused = false;
			time = 0f;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
		}

		public void Pause()
		{
			if (!m_playing || m_paused)
				return;
			m_pausedTime = Elapsed;
			m_paused = true;
		}

		public void UnPause()
		{
			if (!m_paused)
				return;
			m_paused = false;
			time = m_pausedTime;
		}
	}

	public class AudioListener : Behaviour
	{
		static AudioListener() { Host.AddResetHook(() => volume = 1f); }

		public static float volume = 1f;
	}
}
