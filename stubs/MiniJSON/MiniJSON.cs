// Stand-in for MiniJSON (MiniJSON.jsonDecode): parsing is handed on to System.Text.Json and the
// result given as Hashtable, ArrayList, long, double, bool, string or null; null for bad JSON.
// jsonEncode and MiniJsonExtensions.toJson write Hashtables, lists and plain values back out.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static string jsonEncode(object value)
	{
		return JsonSerializer.Serialize(value);
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = Convert(p.Value);
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
					return l;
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

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable table)
	{
		return MiniJSON.jsonEncode(table);
	}
}
