// Stand-in for the engine's Debug log: lines go to Host.Log and Host.LogOut.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Host.Write(message); }
		public static void LogError(object message) { Host.Write(message); }
	}
}
