// Stand-in for the game engine's Random (UnityEngine API): a seedable pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static int currentSeed = 1;
		static System.Random rng = new System.Random(1);

		public static int seed { get { return currentSeed; } set { currentSeed = value; rng = new System.Random(value); } }
		// float range: min and max inclusive; int range: max exclusive
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float RandomRange(float min, float max) { return Range(min, max); }
		public static int RandomRange(int min, int max) { return Range(min, max); }
	}
}
