// Stand-in for the game engine's GUIText (UnityEngine API): screen text placed by its transform in viewport units; draws nothing.
using System;

namespace UnityEngine
{
	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public Vector2 pixelOffset { get; set; }
		public FontStyle fontStyle { get; set; }

		// The text's box on screen, measured with a fixed glyph width of half the font size (0 means the default 16)
		// and placed below the anchor point (upper left), as no font is loaded.
		public Rect GetScreenRect()
		{
			float size = fontSize > 0 ? fontSize : 16f;
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float w = longest * size * 0.5f, h = lines.Length * size * lineSpacing;
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelOffset.x, p.y * Screen.height + pixelOffset.y - h, w, h);
		}
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
