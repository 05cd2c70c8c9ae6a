// Stand-in for the game engine's immediate-mode GUI (UnityEngine API): nothing is drawn and no text is typed, so fields return their text.
namespace UnityEngine
{
	public static class GUI
	{
		public static string TextField(Rect position, string text, int maxLength) { return text; }
	}
}
