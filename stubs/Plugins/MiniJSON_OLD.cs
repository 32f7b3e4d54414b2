// Stand-in for the older Prime31 MiniJSON (class MiniJSON_OLD): Hashtable/ArrayList over System.Text.Json, numbers as double.
using System.Collections;

public static class MiniJSON_OLD
{
	public static string jsonEncode(object json)
	{
		return MiniJSON.Json.Serialize(json);
	}

	/// <summary>
	/// Objects become Hashtable, arrays ArrayList, numbers double. Returns null for malformed text.
	/// </summary>
	public static object jsonDecode(string json)
	{
		return MiniJSON.Json.Parse(json, () => new Hashtable(), () => new ArrayList(), false);
	}
}
