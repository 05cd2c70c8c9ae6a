// Stand-in for the game engine's Application (UnityEngine API): data folders, level loading and quitting.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string Folder(string env, string fallback)
		{
			var p = Environment.GetEnvironmentVariable(env);
			p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, fallback) : p);
			Directory.CreateDirectory(p);
			return p.Replace('\\', '/');
		}

		public static string dataPath { get { return Folder("GAME_DATA_PATH", "Data"); } }
		public static string persistentDataPath { get { return Folder("GAME_PERSISTENT_PATH", "Data"); } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string temporaryCachePath { get { var p = persistentDataPath + "/Temp"; Directory.CreateDirectory(p); return p; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get { return Engine.SceneIndex(loadedLevelName); } }
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void LoadLevel(int index)
		{
			var name = Engine.SceneName(index);
			if (name == null) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
			else LoadLevel(name);
		}
		public static void Quit() { Engine.quitting = true; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }
}
