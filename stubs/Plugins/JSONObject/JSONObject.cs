// Stand-in for the JSONObject plug-in: a JSON value parsed by System.Text.Json, with its fields or elements (list) and number n.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	public List<JSONObject> list;
	public double n;
	readonly JsonElement e;

	public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement)
	{
	}

	JSONObject(JsonElement e)
	{
		this.e = e;
		if (e.ValueKind == JsonValueKind.Object) list = e.EnumerateObject().Select(p => new JSONObject(p.Value)).ToList();
		else if (e.ValueKind == JsonValueKind.Array) list = e.EnumerateArray().Select(v => new JSONObject(v)).ToList();
		else if (e.ValueKind == JsonValueKind.Number) n = e.GetDouble();
	}

	public bool HasField(string name)
	{
		return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out _);
	}

	// Value of the named field, or null when there is none.
	public JSONObject this[string name]
	{
		get { return HasField(name) ? new JSONObject(e.GetProperty(name)) : null; }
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
