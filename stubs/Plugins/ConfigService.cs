// Stand-in for the server config SDK's ConfigService: dotted-path look-ups in the client config that
// MetricsManagerScript last received from the metrics server and stored in PlayerPrefs "ClientConfig".
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class ConfigService
{
	public static bool HasConfig(string path)
	{
		JsonElement node;
		using (JsonDocument doc = Load())
			return doc != null && Find(doc, path, out node);
	}

	/// <summary>
	/// The nodes at path: each element of an array, or the single object found there.
	/// </summary>
	public static List<JSONNode> GetConfigList(string path)
	{
		var list = new List<JSONNode>();
		JsonElement node;
		using (JsonDocument doc = Load())
		{
			if (doc == null || !Find(doc, path, out node))
				return list;
			if (node.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in node.EnumerateArray())
					list.Add(new JSONNode(item.Clone()));
			}
			else
			{
				list.Add(new JSONNode(node.Clone()));
			}
		}
		return list;
	}

	private static JsonDocument Load()
	{
		string text = PlayerPrefs.GetString("ClientConfig", string.Empty);
		if (string.IsNullOrEmpty(text))
			return null;
		try
		{
			return JsonDocument.Parse(text);
		}
		catch (JsonException)
		{
			Debug.LogWarning("ConfigService: stored client config is not valid JSON");
			return null;
		}
	}

	private static bool Find(JsonDocument doc, string path, out JsonElement node)
	{
		node = doc.RootElement;
		foreach (string key in path.Split('.'))
		{
			if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(key, out node))
				return false;
		}
		return node.ValueKind != JsonValueKind.Null;
	}
}
