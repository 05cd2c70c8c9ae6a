// Stand-in for the game engine's Animation component (UnityEngine API): remembers which clip was asked to play; nothing is animated.
namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		string current;

		public bool isPlaying { get { return current != null; } }

		public bool Play(string animation) { current = animation; return true; }
		public void Stop() { current = null; }
	}
}
