// Stand-in for the game engine's Skybox component (UnityEngine API): holds the sky material of a camera.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
