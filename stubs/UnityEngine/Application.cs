// Stand-in for the engine's Application: the platform this host reports, the data folder the host sets,
// and level loading (done by the frame loop in Host, which asks Host.LevelBuilder for the level's objects).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get; internal set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameData");
		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get { return Host.s_level; } }

		/// <summary>Takes effect at the end of the frame: what DontDestroyOnLoad does not keep is destroyed, then the level is built.</summary>
		public static void LoadLevel(string name) { Host.s_pendingLevel = name; }
	}
}
