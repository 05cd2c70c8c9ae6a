// Stand-in for the game engine's TextMesh (UnityEngine API): 3-D text that holds its string; draws nothing.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
