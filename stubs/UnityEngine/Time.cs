// Stand-in for the engine's Time: advanced by the host's frames (Host.FrameTime unscaled seconds each).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_levelTime, s_realtime, s_smooth = -1;
		internal static int s_frameCount;

		// the frame time as written (0.02, not its float neighbour), so whole seconds come out whole
		static double Frame { get { return (double)(decimal)Host.FrameTime; } }

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return (float)(Frame * timeScale); } }
		public static float smoothDeltaTime { get { return s_smooth < 0 ? deltaTime : (float)s_smooth; } }
		public static float time { get { return (float)s_time; } }
		public static float timeSinceLevelLoad { get { return (float)s_levelTime; } }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }

		internal static void Advance()
		{
			double dt = Frame * timeScale;
			s_smooth = s_smooth < 0 ? dt : s_smooth + (dt - s_smooth) * 0.2;
			s_time += dt;
			s_levelTime += dt;
			s_realtime += Frame;
			s_frameCount++;
		}

		internal static void Clear()
		{
			s_time = s_levelTime = s_realtime = 0;
			s_smooth = -1;
			s_frameCount = 0;
			timeScale = 1f;
		}
	}
}
