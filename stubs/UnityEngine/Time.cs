// Stand-in for the game engine's Time (UnityEngine API): simulated clock, one frame = 1/60 s of unscaled time.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameLength = 1f / 60f;
		static float scale = 1f;
		internal static float levelStart, fixedTime;

		static double clock, realClock;
		public static float time { get { return (float)clock; } }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)realClock; } }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		internal static void Advance()
		{
			frameCount++;
			// realtimeSinceStartup grows by a fixed 1/60 s each frame here, unlike the engine,
			// where it follows the wall clock.
			realClock += 1.0 / 60;
			deltaTime = FrameLength * scale;
			clock += scale / 60.0;
		}

		internal static void Reset()
		{
			scale = 1f; levelStart = fixedTime = 0f; fixedDeltaTime = 0.02f;
			clock = realClock = 0; deltaTime = 0f;
			frameCount = 0;
		}
	}
}
