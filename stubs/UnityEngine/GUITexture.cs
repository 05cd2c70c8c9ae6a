// Stand-in for the game engine's GUITexture (UnityEngine API): a screen image's texture and pixel inset; draws nothing.
namespace UnityEngine
{
	public sealed class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Rect pixelInset { get; set; }
	}
}
