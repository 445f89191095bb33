// Stand-in for MiniJSON: JSON text to and from Hashtable (objects), ArrayList (arrays), string, double, bool
// and null, handing the parsing and writing on to System.Text.Json.
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class MiniJSON
{
	public static string jsonEncode(object json)
	{
		JsonNode node = ToNode(json);
		return node == null ? "null" : node.ToJsonString();
	}

	/// <summary>The decoded value, or null when the text is not JSON.</summary>
	public static object jsonDecode(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return FromElement(doc.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static JsonNode ToNode(object value)
	{
		if (value == null) return null;
		if (value is IDictionary)
		{
			JsonObject o = new JsonObject();
			foreach (DictionaryEntry e in (IDictionary)value) o[e.Key.ToString()] = ToNode(e.Value);
			return o;
		}
		if (value is IList)
		{
			JsonArray a = new JsonArray();
			foreach (object e in (IList)value) a.Add(ToNode(e));
			return a;
		}
		if (value is string) return JsonValue.Create((string)value);
		if (value is bool) return JsonValue.Create((bool)value);
		return JsonValue.Create(System.Convert.ToDouble(value));
	}

	static object FromElement(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = FromElement(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement x in e.EnumerateArray()) a.Add(FromElement(x));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
