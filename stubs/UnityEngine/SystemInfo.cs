// Stand-in for the engine's SystemInfo: read from the machine this runs on. The stand-in draws nothing,
// so the graphics device is the null device the engine reports when it runs without one.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string ReadFirst(params string[] paths)
		{
			foreach (string p in paths)
				if (File.Exists(p)) {
					string s = File.ReadAllText(p).Trim();
					if (s.Length > 0) return s;
				}
			return null;
		}

		public static string deviceModel { get { return ReadFirst("/sys/class/dmi/id/product_name") ?? Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id") ?? Environment.MachineName; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}
}
