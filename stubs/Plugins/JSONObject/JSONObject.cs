// Stand-in for the JSONObject plug-in: a parsed JSON value with its fields (keys/list), number n as double, string str and bool b.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool b;

	public JSONObject(string json)
	{
		int i = 0;
		Parse(json, ref i);
		SkipSpace(json, ref i);
		if (i != json.Length)
		{
			throw new FormatException("JSON: unexpected text at " + i);
		}
	}

	JSONObject()
	{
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

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: Quote(sb, str); break;
			case Type.NUMBER: sb.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			default:
				sb.Append(type == Type.OBJECT ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (type == Type.OBJECT)
					{
						Quote(sb, keys[i]);
						sb.Append(':');
					}
					list[i].Print(sb);
				}
				sb.Append(type == Type.OBJECT ? '}' : ']');
				break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			if (c == '"' || c == '\\') sb.Append('\\').Append(c);
			else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
			else sb.Append(c);
		}
		sb.Append('"');
	}

	static void SkipSpace(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
	}

	static void Expect(string s, ref int i, char c)
	{
		SkipSpace(s, ref i);
		if (i >= s.Length || s[i] != c)
		{
			throw new FormatException("JSON: '" + c + "' expected at " + i);
		}
		i++;
	}

	void Parse(string s, ref int i)
	{
		SkipSpace(s, ref i);
		if (i >= s.Length)
		{
			throw new FormatException("JSON: value expected at " + i);
		}
		char c = s[i];
		if (c == '{' || c == '[')
		{
			type = c == '{' ? Type.OBJECT : Type.ARRAY;
			char end = c == '{' ? '}' : ']';
			list = new List<JSONObject>();
			keys = type == Type.OBJECT ? new List<string>() : null;
			i++;
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == end)
			{
				i++;
				return;
			}
			while (true)
			{
				if (keys != null)
				{
					SkipSpace(s, ref i);
					keys.Add(ParseString(s, ref i));
					Expect(s, ref i, ':');
				}
				JSONObject v = new JSONObject();
				v.Parse(s, ref i);
				list.Add(v);
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ',')
				{
					i++;
					continue;
				}
				Expect(s, ref i, end);
				return;
			}
		}
		if (c == '"')
		{
			type = Type.STRING;
			str = ParseString(s, ref i);
		}
		else if (Word(s, ref i, "true"))
		{
			type = Type.BOOL;
			b = true;
		}
		else if (Word(s, ref i, "false"))
		{
			type = Type.BOOL;
		}
		else if (Word(s, ref i, "null"))
		{
			type = Type.NULL;
		}
		else
		{
			int start = i;
			while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
			if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
			{
				throw new FormatException("JSON: bad value at " + start);
			}
			type = Type.NUMBER;
		}
	}

	static bool Word(string s, ref int i, string w)
	{
		if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
		i += w.Length;
		return true;
	}

	static string ParseString(string s, ref int i)
	{
		if (i >= s.Length || s[i] != '"')
		{
			throw new FormatException("JSON: string expected at " + i);
		}
		StringBuilder sb = new StringBuilder();
		for (i++; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '"')
			{
				i++;
				return sb.ToString();
			}
			if (c == '\\' && i + 1 < s.Length)
			{
				c = s[++i];
				switch (c)
				{
					case 'b': c = '\b'; break;
					case 'f': c = '\f'; break;
					case 'n': c = '\n'; break;
					case 'r': c = '\r'; break;
					case 't': c = '\t'; break;
					case 'u':
						c = (char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber);
						i += 4;
						break;
				}
			}
			sb.Append(c);
		}
		throw new FormatException("JSON: unterminated string");
	}
}
