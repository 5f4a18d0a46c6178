// Stand-in for the JSONObject library: a small working JSON tree, parser (over System.Text.Json) and printer.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// One JSON value. Objects keep their field names in <see cref="keys"/> and the values, in the same order,
/// in <see cref="list"/>; arrays keep their elements in <see cref="list"/>.
/// </summary>
public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public Type type = Type.NULL;

	/// <summary>Values of an object or elements of an array (JSONObject nodes).</summary>
	public ArrayList list = new ArrayList();

	/// <summary>Field names of an object (strings), parallel to <see cref="list"/>.</summary>
	public ArrayList keys = new ArrayList();

	public string str;

	/// <summary>
	/// The number. A double, because WebServiceResponseModel reads a boxed number as double.
	/// </summary>
	public double n;

	public bool b;

	#region Construction

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
	}

	/// <summary>
	/// Holds the number as the float prints (its shortest decimal form), so 1.1f is 1.1.
	/// </summary>
	public JSONObject(float f)
	{
		type = Type.NUMBER;
		n = double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
	}

	public JSONObject(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	/// <summary>
	/// Parses JSON text. Text that is not valid JSON becomes a string node: the text between the quotes when
	/// it is wrapped in double quotes, otherwise the whole text.
	/// </summary>
	public JSONObject(string json)
	{
		JsonDocument doc;
		try
		{
			doc = JsonDocument.Parse(json ?? string.Empty);
		}
		catch (JsonException)
		{
			type = Type.STRING;
			str = json ?? string.Empty;
			if (str.Length >= 2 && str[0] == '"' && str[str.Length - 1] == '"')
			{
				str = str.Substring(1, str.Length - 2);
			}
			return;
		}
		using (doc)
		{
			Read(doc.RootElement);
		}
	}

	/// <summary>A new empty object.</summary>
	public static JSONObject obj
	{
		get { return new JSONObject(Type.OBJECT); }
	}

	/// <summary>A new empty array.</summary>
	public static JSONObject arr
	{
		get { return new JSONObject(Type.ARRAY); }
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			type = Type.OBJECT;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				JSONObject child = new JSONObject();
				child.Read(p.Value);
				keys.Add(p.Name);
				list.Add(child);
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			foreach (JsonElement item in e.EnumerateArray())
			{
				JSONObject child = new JSONObject();
				child.Read(item);
				list.Add(child);
			}
			break;
		case JsonValueKind.String:
			type = Type.STRING;
			str = e.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			n = e.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = e.GetBoolean();
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	#endregion

	#region Access

	public JSONObject this[int index]
	{
		get { return list[index] as JSONObject; }
	}

	/// <summary>The value of the field, or null when absent (or when this is not an object).</summary>
	public JSONObject this[string key]
	{
		get
		{
			int i = keys.IndexOf(key);
			return i < 0 ? null : list[i] as JSONObject;
		}
	}

	public bool HasField(string key)
	{
		return keys.Contains(key);
	}

	/// <summary>Appends an element.</summary>
	public void Add(JSONObject value)
	{
		list.Add(value);
	}

	/// <summary>
	/// Appends a field (a null value prints as null). A null node becomes an object, so the empty model that
	/// WebServiceManager makes from new JSONObject() takes fields.
	/// </summary>
	public void AddField(string key, JSONObject value)
	{
		if (type == Type.NULL)
		{
			type = Type.OBJECT;
		}
		keys.Add(key);
		list.Add(value);
	}

	/// <summary>Replaces the value of the field, or adds the field when absent.</summary>
	public void SetField(string key, JSONObject value)
	{
		int i = keys.IndexOf(key);
		if (i < 0)
		{
			AddField(key, value);
		}
		else
		{
			list[i] = value;
		}
	}

	/// <summary>False for a null reference.</summary>
	public static implicit operator bool(JSONObject o)
	{
		return (object)o != null;
	}

	#endregion

	#region Printing

	/// <summary>Compact JSON.</summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(this, sb);
		return sb.ToString();
	}

	/// <summary>List entries that are not JSONObject nodes print as null.</summary>
	static void Print(JSONObject o, StringBuilder sb)
	{
		if ((object)o == null)
		{
			sb.Append("null");
			return;
		}
		switch (o.type)
		{
		case Type.STRING:
			Quote(o.str, sb);
			break;
		case Type.NUMBER:
			sb.Append(o.n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL:
			sb.Append(o.b ? "true" : "false");
			break;
		case Type.OBJECT:
			sb.Append('{');
			for (int i = 0; i < o.list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				Quote(o.keys[i] as string, sb);
				sb.Append(':');
				Print(o.list[i] as JSONObject, sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for (int i = 0; i < o.list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				Print(o.list[i] as JSONObject, sb);
			}
			sb.Append(']');
			break;
		default:
			sb.Append("null");
			break;
		}
	}

	static void Quote(string s, StringBuilder sb)
	{
		sb.Append('"');
		foreach (char c in s ?? string.Empty)
		{
			switch (c)
			{
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			default:
				if (c < ' ')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
				break;
			}
		}
		sb.Append('"');
	}

	#endregion
}
