// Stand-in for the engine's RuntimePlatform: the platforms the game tests for, and LinuxPlayer, which this host reports.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer,
		WP8Player,
		MetroPlayerX86,
		MetroPlayerX64,
		MetroPlayerARM,
		WSAPlayerARM,
	}
}
