// Stand-in for the game engine's MaterialPropertyBlock (UnityEngine API): per-draw shader values as a property bag.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public void AddColor(int nameID, Color value) { values[nameID] = value; }
		public void Clear() { values.Clear(); }
	}
}
