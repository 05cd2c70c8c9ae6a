// Stand-in for the game engine's RenderSettings (UnityEngine API): the scene's fog settings, held as values.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
}
