// Replacement for the SimpleJson library: parses JSON into JsonObject/JsonArray/primitives with System.Text.Json's JsonDocument; ToString writes JSON with System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
	public static class SimpleJson
	{
		internal static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			IncludeFields = true,
		};

		/// <summary>
		/// A JSON object gives a JsonObject, an array a JsonArray, a string a string, a whole
		/// number a long, any other number a double, true/false a bool and null null.
		/// Malformed text throws.
		/// </summary>
		public static object DeserializeObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return ToValue(doc.RootElement);
		}

		private static object ToValue(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = ToValue(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in e.EnumerateArray())
						array.Add(ToValue(item));
					return array;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long whole;
					if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out whole))
						return whole;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}

	/// <summary>A JSON object: field name to value. ToString gives its JSON text.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return JsonSerializer.Serialize<object>(this, SimpleJson.WriteOptions);
		}
	}

	/// <summary>A JSON array. ToString gives its JSON text.</summary>
	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return JsonSerializer.Serialize<object>(this, SimpleJson.WriteOptions);
		}
	}
}
