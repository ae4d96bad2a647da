// Stand-in for the engine's Screen: the size the host sets (Host.SetScreen), 1024x768 by default.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}
}
