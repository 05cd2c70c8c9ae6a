// Stand-in for the game engine's Light (UnityEngine API): holds its colour; lights nothing.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
