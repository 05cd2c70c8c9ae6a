// Stand-in for the game engine's RenderTexture (UnityEngine API): a render target; nothing is rendered into it.
namespace UnityEngine
{
	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
	}
}
