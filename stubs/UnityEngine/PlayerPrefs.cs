// Stand-in for the game engine's PlayerPrefs (UnityEngine API): key/value settings kept in persistentDataPath/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}

		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { if (values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }
		// forgets unsaved changes; the next read loads the file again
		internal static void Reload() { values = null; }
	}
}
