// Stand-in for the MiniJSON plugin (namespace MiniJSON, class Json): parsing and writing are done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string,object&gt;, arrays List&lt;object&gt;, integers long, other numbers double.
		/// Returns null for null or malformed text.
		/// </summary>
		public static object Deserialize(string json)
		{
			return Parse(json, () => new Dictionary<string, object>(), () => new List<object>(), true);
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		internal static object Parse(string json, Func<IDictionary> newObject, Func<IList> newArray, bool integersAsLong)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement, newObject, newArray, integersAsLong);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JsonElement e, Func<IDictionary> newObject, Func<IList> newArray, bool integersAsLong)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					IDictionary dict = newObject();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = Convert(p.Value, newObject, newArray, integersAsLong);
					return dict;
				case JsonValueKind.Array:
					IList list = newArray();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Convert(item, newObject, newArray, integersAsLong));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (integersAsLong && e.TryGetInt64(out l))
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

		private static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null) { w.WriteNullValue(); return; }
			switch (value)
			{
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case char c: w.WriteStringValue(c.ToString()); return;
				case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); return;
				case double d: w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture)); return;
				case decimal m: w.WriteNumberValue(m); return;
				// Enums are written as numbers here, while MiniJSON writes their names as strings.
				case Enum en: w.WriteNumberValue(System.Convert.ToInt64(en, CultureInfo.InvariantCulture)); return;
				case sbyte or byte or short or ushort or int or uint or long:
					w.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture)); return;
				case ulong u: w.WriteNumberValue(u); return;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					return;
				// Any enumerable that is not a dictionary becomes an array here, while MiniJSON
				// treats only an IList that way and writes other values as strings.
				case IEnumerable items:
					w.WriteStartArray();
					foreach (object item in items)
						Write(w, item);
					w.WriteEndArray();
					return;
				default:
					w.WriteStringValue(value.ToString());
					return;
			}
		}
	}
}
