// Stand-in for the server config SDK's JSONNode: one node of a JSON document parsed by System.Text.Json.
using System;
using System.Globalization;
using System.Text.Json;

public class JSONNode
{
	private readonly JsonElement mElement;

	public JSONNode(JsonElement element)
	{
		mElement = element;
	}

	/// <summary>
	/// The child value under key, converted to T with the invariant culture (numbers may be written as
	/// strings). A missing key or a null value gives default(T).
	/// </summary>
	public T GetValue<T>(string key)
	{
		JsonElement value;
		if (mElement.ValueKind != JsonValueKind.Object || !mElement.TryGetProperty(key, out value) || value.ValueKind == JsonValueKind.Null)
			return default(T);
		string text = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}
}
