// Stand-in for the engine's KeyCode: the keys the game reads (values as the engine numbers them).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		F1 = 282,
	}
}
