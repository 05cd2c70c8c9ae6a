// Stand-in for the game engine's Shader (UnityEngine API): a named shader (nothing is compiled) and property ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		Shader(string n) { name = n; }

		public static Shader Find(string name)
		{
			lock (shaders)
			{
				if (!shaders.TryGetValue(name, out Shader s) || s == null) shaders[name] = s = new Shader(name);
				return s;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
				return id;
			}
		}
	}
}
