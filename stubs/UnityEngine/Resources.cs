// Stand-in for the game engine's Resources (UnityEngine API): prefabs registered by the host, files under Application.dataPath/Resources.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				var prefab = Engine.Prefab(path);
				if (prefab != null) return prefab;
			}
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(path);
			foreach (var file in Directory.GetFiles(dir, stem + ".*").OrderBy(f => f))
			{
				var ext = Path.GetExtension(file).ToLowerInvariant();
				Object o = null;
				// Only .wav files give an AudioClip in this stub, whereas the engine also loads
				// other imported audio such as Ogg Vorbis and MP3.
				if (ext == ".wav" && systemTypeInstance.IsAssignableFrom(typeof(AudioClip))) o = AudioClip.LoadFromFile(file);
				else if ((ext == ".png" || ext == ".jpg" || ext == ".jpeg") && systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
				{
					var t = new Texture2D(2, 2);
					if (t.LoadImage(File.ReadAllBytes(file))) o = t;
				}
				else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && ext != ".wav" && ext != ".png" && ext != ".jpg" && ext != ".jpeg")
					o = new TextAsset(File.ReadAllBytes(file));
				if (o != null) { o.name = stem; return o; }
			}
			return null;
		}

		// Every asset of that type in the folder under Resources, as Load finds each.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Distinct().Select(stem => Load(Path.Combine(path, stem), systemTypeInstance)).Where(o => o != null).ToArray();
		}
	}
}
