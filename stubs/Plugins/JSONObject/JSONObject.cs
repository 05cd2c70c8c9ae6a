// Stand-in for the JSONObject plug-in: a JSON value parsed by System.Text.Json, with its fields or elements (list) and number n.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	public List<JSONObject> list;
	public double n;
	readonly JsonElement e;
	readonly List<string> keys;

	public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement)
	{
	}

	JSONObject(JsonElement e)
	{
		this.e = e;
		if (e.ValueKind == JsonValueKind.Object)
		{
			keys = e.EnumerateObject().Select(p => p.Name).ToList();
			list = e.EnumerateObject().Select(p => new JSONObject(p.Value)).ToList();
		}
		else if (e.ValueKind == JsonValueKind.Array) list = e.EnumerateArray().Select(v => new JSONObject(v)).ToList();
		else if (e.ValueKind == JsonValueKind.Number) n = e.GetDouble();
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	// Value of the named field, or null when there is none.
	public JSONObject this[string name]
	{
		get
		{
			int k = keys == null ? -1 : keys.IndexOf(name);
			return k < 0 ? null : list[k];
		}
	}

	// Element of an array, or the value of the object's field at that position; null past the end.
	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	// The value's JSON text; a string is its text in quotes.
	public override string ToString()
	{
		return e.ValueKind == JsonValueKind.String ? "\"" + e.GetString() + "\"" : e.GetRawText();
	}
}
