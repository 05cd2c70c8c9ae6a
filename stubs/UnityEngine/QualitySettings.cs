// Stand-in for the game engine's QualitySettings and SystemInfo (UnityEngine API): fixed values of the simulated machine.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int GetQualityLevel() { return 3; }
	}

	public static class SystemInfo
	{
		public static int graphicsMemorySize { get { return 1024; } }
	}
}
