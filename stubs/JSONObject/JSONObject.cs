// Replacement for the Unity "JSONObject" class (customised in this game with IntNum and LongNum): a JSON tree that parses with System.Text.Json's JsonDocument and writes with Utf8JsonWriter.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	// The numbering is the library's (NULL = 0 ... BOOL = 5).
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	private Type type = Type.NULL;
	/// <summary>Values of an array, or of an object (then keys[i] names list[i]).</summary>
	public List<JSONObject> list;
	public List<string> keys;
	public bool b;
	// A number is kept both as a float (n) and, when it is whole, as a long (LongNum), so that ids
	// and counts above float precision still come back and are written exactly.
	private bool useInt;

	public string str;
	public float n;
	/// <summary>The number as an int (whole part of a fractional number).</summary>
	public int IntNum;
	/// <summary>The number as a long (whole part of a fractional number).</summary>
	public long LongNum;

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT)
			list = new List<JSONObject>();
		if (t == Type.OBJECT)
			keys = new List<string>();
	}

	/// <summary>
	/// Parses JSON text; empty or malformed text gives a NULL object. maxDepth (the library's
	/// argument) limits how many levels of objects and arrays are read (negative, as -2, = no limit); a deeper
	/// container becomes its JSON text as a string when storeExcessLevels, else a NULL value. The
	/// text is always read as strict JSON, whatever strict says.
	/// </summary>
	public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		if (string.IsNullOrEmpty(json))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				SetFrom(doc.RootElement, maxDepth, storeExcessLevels);
		}
		catch (JsonException e)
		{
			UnityEngine.Debug.LogWarning("JSONObject: improper JSON formatting: " + e.Message);
			type = Type.NULL;
			list = null;
			keys = null;
		}
	}

	private JSONObject(JsonElement e, int depthLeft, bool storeExcessLevels)
	{
		SetFrom(e, depthLeft, storeExcessLevels);
	}

	private JSONObject(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	private JSONObject(long value)
	{
		SetNumber(value, value, true);
	}

	private JSONObject(float value)
	{
		SetNumber(value, 0, false);
	}

	public static JSONObject CreateStringObject(string val)
	{
		JSONObject obj = new JSONObject(Type.STRING);
		obj.str = val;
		return obj;
	}

	private void SetNumber(double value, long whole, bool isWhole)
	{
		type = Type.NUMBER;
		n = (float)value;
		useInt = isWhole;
		LongNum = isWhole ? whole : (long)value;
		IntNum = unchecked((int)LongNum);
	}

	// depthLeft: container levels still to read (below 0 when there is no limit).
	private void SetFrom(JsonElement e, int depthLeft, bool storeExcessLevels)
	{
		bool container = e.ValueKind == JsonValueKind.Object || e.ValueKind == JsonValueKind.Array;
		if (container && depthLeft == 0)
		{
			if (storeExcessLevels)
			{
				type = Type.STRING;
				str = e.GetRawText();
			}
			return;
		}
		int childDepth = depthLeft > 0 ? depthLeft - 1 : depthLeft;
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value, childDepth, storeExcessLevels));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(new JSONObject(item, childDepth, storeExcessLevels));
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				long whole = 0;
				bool isWhole = e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out whole);
				SetNumber(e.GetDouble(), whole, isWhole);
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

	public bool IsNull
	{
		get { return type == Type.NULL; }
	}

	/// <summary>The number as a float.</summary>
	public float f
	{
		get { return n; }
	}

	/// <summary>Number of items of an array or fields of an object; -1 for any other value.</summary>
	public int Count
	{
		get { return list == null ? -1 : list.Count; }
	}

	/// <summary>The field's value, or null when there is no such field.</summary>
	public JSONObject this[string name]
	{
		get
		{
			if (keys == null)
				return null;
			int index = keys.IndexOf(name);
			return index < 0 ? null : list[index];
		}
	}

	/// <summary>The item at index, or null when it is out of range.</summary>
	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	/// <summary>Replaces the field's value, or adds the field when there is none.</summary>
	public void SetField(string name, JSONObject obj)
	{
		int index = keys == null ? -1 : keys.IndexOf(name);
		if (index < 0)
			AddField(name, obj);
		else
			list[index] = obj ?? new JSONObject();
	}

	/// <summary>Appends an item; a NULL value becomes an array, an object names the item by its index.</summary>
	public void Add(JSONObject obj)
	{
		if (obj == null)
			obj = new JSONObject();
		if (type == Type.OBJECT)
		{
			keys.Add(list.Count.ToString());
		}
		else if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
		}
		list.Add(obj);
	}

	/// <summary>Adds a named field; a NULL value becomes an object (an array's items are named by index).</summary>
	public void AddField(string name, JSONObject obj)
	{
		if (obj == null)
			obj = new JSONObject();
		if (type != Type.OBJECT)
		{
			if (type != Type.ARRAY)
				list = new List<JSONObject>();
			keys = new List<string>();
			for (int k = 0; k < list.Count; k++)
				keys.Add(k.ToString());
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, bool val)
	{
		AddField(name, new JSONObject(val));
	}

	public void AddField(string name, int val)
	{
		AddField(name, new JSONObject((long)val));
	}

	public void AddField(string name, long val)
	{
		AddField(name, new JSONObject(val));
	}

	public void AddField(string name, float val)
	{
		AddField(name, new JSONObject(val));
	}

	public void AddField(string name, string val)
	{
		AddField(name, CreateStringObject(val));
	}

	public void Add(int val)
	{
		Add(new JSONObject((long)val));
	}

	public void Add(long val)
	{
		Add(new JSONObject(val));
	}

	public void Add(float val)
	{
		Add(new JSONObject(val));
	}

	public void Add(string val)
	{
		Add(CreateStringObject(val));
	}

	/// <summary>Compact JSON text of the value ("null" for a NULL value).</summary>
	public override string ToString()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private void Write(Utf8JsonWriter writer)
	{
		switch (type)
		{
			case Type.OBJECT:
				writer.WriteStartObject();
				for (int k = 0; k < list.Count; k++)
				{
					writer.WritePropertyName(keys[k]);
					list[k].Write(writer);
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				foreach (JSONObject item in list)
					item.Write(writer);
				writer.WriteEndArray();
				break;
			case Type.STRING:
				writer.WriteStringValue(str ?? string.Empty);
				break;
			case Type.NUMBER:
				if (useInt)
					writer.WriteNumberValue(LongNum);
				else if (float.IsFinite(n))
					writer.WriteNumberValue(n);
				else
					writer.WriteNullValue(); // JSON has no NaN or Infinity
				break;
			case Type.BOOL:
				writer.WriteBooleanValue(b);
				break;
			default:
				writer.WriteNullValue();
				break;
		}
	}
}
