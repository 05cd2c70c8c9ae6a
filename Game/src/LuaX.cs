using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using LuaInterface;

/// <summary>
/// Helpers between Lua values and engine values. Lua numbers arrive as boxed doubles; the Oto*
/// readers return the default for anything of another type, nil included. Ring numbers given by
/// scripts are 1-based.
/// </summary>
public static class LuaX
{
	// Globals a mod or skin script must not reach: files, processes, modules and the debug library.
	static readonly string[] removedGlobals = { "io", "debug", "dofile", "loadfile", "require", "package",
		"os.execute", "os.remove", "os.rename", "os.exit", "os.getenv", "os.tmpname" };

	public static void Sandboxify(Lua lua)
	{
		foreach (string name in removedGlobals)
		{
			if (name.IndexOf('.') < 0 || lua[name.Substring(0, name.IndexOf('.'))] is LuaTable)
			{
				lua[name] = null;
			}
		}
	}

	/// <summary>
	/// The array part t[1], t[2], ... up to the first nil; a null table gives an empty array.
	/// </summary>
	public static object[] Table2Array(LuaTable table)
	{
		List<object> list = new List<object>();
		if (table != null)
		{
			for (int i = 1; table[(object)i] != null; i++)
			{
				list.Add(table[(object)i]);
			}
		}
		return list.ToArray();
	}

	public static float OtoF(object o, float defaultValue)
	{
		return o is double ? (float)(double)o : defaultValue;
	}

	public static bool OtoB(object o, bool defaultValue)
	{
		return o is bool ? (bool)o : defaultValue;
	}

	public static int OtoI(object o, int defaultValue)
	{
		return o is double ? (int)(double)o : defaultValue;
	}

	public static string OtoS(object o, string defaultValue)
	{
		return o is string ? (string)o : defaultValue;
	}

	public static int[] TableToInts(LuaTable table)
	{
		object[] values = Table2Array(table);
		int[] ints = new int[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			ints[i] = OtoI(values[i], 0);
		}
		return ints;
	}

	/// <summary>
	/// Null when the value is not a table.
	/// </summary>
	public static float[] TableToFloats(object o)
	{
		if (!(o is LuaTable))
		{
			return null;
		}
		object[] values = Table2Array((LuaTable)o);
		float[] floats = new float[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			floats[i] = OtoF(values[i], 0f);
		}
		return floats;
	}

	/// <summary>
	/// Reads {x=,y=,z=} or {a,b,c}; a missing component keeps the default's.
	/// </summary>
	public static Vector3 TableToVector3(object o, Vector3 defaultValue)
	{
		LuaTable t = o as LuaTable;
		if (t == null)
		{
			return defaultValue;
		}
		return new Vector3(OtoF(t["x"] ?? t[(object)1], defaultValue.x),
		                   OtoF(t["y"] ?? t[(object)2], defaultValue.y),
		                   OtoF(t["z"] ?? t[(object)3], defaultValue.z));
	}

	public static Vector3 TableToVector3(object o)
	{
		return TableToVector3(o, Vector3.zero);
	}

	/// <summary>
	/// Reads {r=,g=,b=,a=} or {r,g,b,a} in 0..1, alpha 1 when missing; null when not a table.
	/// </summary>
	public static Color? TableToColor(object o)
	{
		LuaTable t = o as LuaTable;
		if (t == null)
		{
			return null;
		}
		return new Color(OtoF(t["r"] ?? t[(object)1], 0f), OtoF(t["g"] ?? t[(object)2], 0f),
		                 OtoF(t["b"] ?? t[(object)3], 0f), OtoF(t["a"] ?? t[(object)4], 1f));
	}

	/// <summary>
	/// Nested tables are written out to 8 levels, so a table holding itself cannot recurse forever.
	/// </summary>
	public static string TableToString_Recursive(LuaTable table)
	{
		StringBuilder sb = new StringBuilder();
		AppendTable(sb, table, 0);
		return sb.ToString();
	}

	static void AppendTable(StringBuilder sb, LuaTable table, int depth)
	{
		if (depth >= 8)
		{
			sb.Append("{...}");
			return;
		}
		sb.Append("{");
		bool first = true;
		foreach (DictionaryEntry e in table)
		{
			sb.Append(first ? "" : ", ").Append(Convert.ToString(e.Key, CultureInfo.InvariantCulture)).Append("=");
			if (e.Value is LuaTable)
			{
				AppendTable(sb, (LuaTable)e.Value, depth + 1);
			}
			else
			{
				sb.Append(Convert.ToString(e.Value, CultureInfo.InvariantCulture));
			}
			first = false;
		}
		sb.Append("}");
	}

	/// <summary>
	/// "pos", "rot" (Euler degrees) and "scale" set the local transform; absent keys leave it.
	/// </summary>
	public static void ApplyTransform(LuaTable table, Transform transform)
	{
		object o = table["pos"];
		if (o is LuaTable)
		{
			transform.localPosition = TableToVector3(o);
		}
		o = table["rot"];
		if (o is LuaTable)
		{
			transform.localRotation = Quaternion.Euler(TableToVector3(o));
		}
		o = table["scale"];
		if (o is LuaTable)
		{
			transform.localScale = TableToVector3(o, Vector3.one);
		}
	}

	/// <summary>
	/// Places one copy of the prototype "prefabName" at each ring of "locations" (moved by "offsets",
	/// one per location or one for all, in ring space; tinted by "colors"), as static objects.
	/// </summary>
	public static void BatchRender(LuaTable table)
	{
		GameObject proto;
		int[] nodes;
		Vector3[] offsets;
		Color[] colors;
		if (!ReadBatch(table, out proto, out nodes, out offsets, out colors))
		{
			return;
		}
		bool rotateWithTrack = OtoB(table["rotateWithTrack"], true);
		TrackServer.Node[] rings = Highway.Instance.rings;
		GameObject parent = new GameObject("BatchRender_" + proto.name);
		for (int i = 0; i < nodes.Length; i++)
		{
			TrackServer.Node ring = rings[nodes[i]];
			Vector3 offset = offsets == null ? Vector3.zero : offsets[offsets.Length < nodes.Length ? 0 : i];
			GameObject go = (GameObject)GameObject.Instantiate(proto, ring.pos + ring.rot * offset, rotateWithTrack ? ring.rot : Quaternion.identity);
			go.SetActive(true);
			go.transform.parent = parent.transform;
			if (colors != null && go.renderer != null)
			{
				go.renderer.material.color = colors[i];
			}
		}
	}

	/// <summary>
	/// Draws the prototype at every ring of "locations" each frame; besides the BatchRender keys it
	/// reads "maxShown", "maxDistanceShown", "collisionLayer", "floatOnWaterWaves", "compression" and
	/// "hideIfCollidesWithTrack".
	/// </summary>
	public static BatchRenderEveryFrame BatchRenderEveryFrame(LuaTable table)
	{
		GameObject proto;
		int[] nodes;
		Vector3[] offsets;
		Color[] colors;
		if (!ReadBatch(table, out proto, out nodes, out offsets, out colors))
		{
			return null;
		}
		BatchRenderEveryFrame br = new GameObject("BatchRenderEveryFrame_" + proto.name).AddComponent<BatchRenderEveryFrame>();
		br.maxRenderCount = OtoI(table["maxShown"], br.maxRenderCount);
		br.maxRenderDist = OtoI(table["maxDistanceShown"], br.maxRenderDist);
		br.rotateWithNodes = OtoB(table["rotateWithTrack"], br.rotateWithNodes);
		br.collisionLayer = OtoI(table["collisionLayer"], br.collisionLayer);
		br.floatWavingWater = OtoB(table["floatOnWaterWaves"], br.floatWavingWater);
		if (table["compression"] is double)
		{
			br.SetCompression(OtoF(table["compression"], 0f));
		}
		br.Init(proto, nodes, offsets, colors, OtoB(table["hideIfCollidesWithTrack"], false));
		return br;
	}

	/// <summary>
	/// "compression" changes the pull toward the playhead; "hide" and "show" list positions
	/// (1-based) in the renderer's "locations".
	/// </summary>
	public static void UpdateBatchRenderer(BatchRenderEveryFrame br, LuaTable table)
	{
		if (table["compression"] is double)
		{
			br.SetCompression(OtoF(table["compression"], 0f));
		}
		if (table["hide"] is LuaTable)
		{
			br.FilterRenderList(ToIndices((LuaTable)table["hide"], int.MaxValue), false);
		}
		if (table["show"] is LuaTable)
		{
			br.FilterRenderList(ToIndices((LuaTable)table["show"], int.MaxValue), true);
		}
	}

	// 1-based script numbers to 0-based indices below max.
	static int[] ToIndices(LuaTable table, int max)
	{
		int[] ints = TableToInts(table);
		for (int i = 0; i < ints.Length; i++)
		{
			ints[i] = Mathf.Clamp(ints[i] - 1, 0, max - 1);
		}
		return ints;
	}

	/// <summary>
	/// The prototype's visual object is its child 0, as for clones; false (with a warning) when the
	/// prototype is unknown or there is no location.
	/// </summary>
	static bool ReadBatch(LuaTable table, out GameObject proto, out int[] nodes, out Vector3[] offsets, out Color[] colors)
	{
		proto = null;
		offsets = null;
		colors = null;
		nodes = table["locations"] is LuaTable ? ToIndices((LuaTable)table["locations"], Highway.Instance.rings.Length) : new int[0];
		string prefabName = OtoS(table["prefabName"], null);
		if (prefabName == null || !SceneManager.instance.prototypes.ContainsKey(prefabName) || nodes.Length == 0)
		{
			Debug.LogWarning("BatchRender: unknown prefabName '" + prefabName + "' or no locations");
			return false;
		}
		proto = SceneManager.instance.prototypes[prefabName].go.transform.GetChild(0).gameObject;
		object o = table["offsets"];
		if (o is LuaTable)
		{
			object[] list = Table2Array((LuaTable)o);
			offsets = list.Length > 0 && list[0] is LuaTable ? Array.ConvertAll(list, TableToVector3) : new Vector3[] { TableToVector3(o) };
		}
		o = table["colors"];
		if (o is LuaTable)
		{
			object[] list = Table2Array((LuaTable)o);
			colors = new Color[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
			{
				colors[i] = list.Length > 0 ? (TableToColor(list[Mathf.Min(i, list.Length - 1)]) ?? Color.white) : Color.white;
			}
		}
		return true;
	}
}
