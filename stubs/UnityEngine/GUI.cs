// Stand-in for the engine's immediate-mode GUI: nothing is drawn; a Button answers the host's clicks
// (Host.ClickGUI(caption) makes the button with that caption return true during the next frame), and
// the labels and buttons of the last frame are kept as text (Host.GUIDrawn).
namespace UnityEngine
{
	public static class GUI
	{
		public static Color contentColor { get; set; } = Color.white;
		public static Color color { get; set; } = Color.white;

		public static bool Button(Rect position, string text) { Host.GUIDrawn.Add("button " + text); return Host.s_clicks.Contains(text); }
		public static void Label(Rect position, string text) { Host.GUIDrawn.Add("label " + text); }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
