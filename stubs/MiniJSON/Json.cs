// Stand-in for MiniJSON (MiniJSON.Json): Serialize/Deserialize of plain values, handed on to System.Text.Json; objects come back as Dictionary<string, object>, arrays as List<object>, numbers as long or double.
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
		/// <summary>Parses JSON text: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null; null when the text is not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
					return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
				{
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				}
				case JsonValueKind.Array:
				{
					var l = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) l.Add(ToObject(item));
					return l;
				}
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
				{
					long n;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				}
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Writes dictionaries (string keys), lists, strings, numbers, booleans and null as JSON; anything else as its ToString() text.</summary>
		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); return;
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case char c: w.WriteStringValue(c.ToString()); return;
				case float f:
					if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture)); else w.WriteNumberValue(f);
					return;
				case double d:
					if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)); else w.WriteNumberValue(d);
					return;
				case decimal m: w.WriteNumberValue(m); return;
				case sbyte _: case byte _: case short _: case ushort _: case int _: case long _:
					w.WriteNumberValue(Convert.ToInt64(value)); return;
				case uint _: case ulong _:
					w.WriteNumberValue(Convert.ToUInt64(value)); return;
				// An enum is written as its number here, whereas MiniJSON writes an enum as its
				// name in a JSON string.
				case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); return;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					return;
				// Any enumerable that is not a dictionary becomes a JSON array here; MiniJSON
				// writes arrays only for IList values and gives other enumerables as their
				// ToString() text.
				case IEnumerable list:
					w.WriteStartArray();
					foreach (object item in list) Write(w, item);
					w.WriteEndArray();
					return;
				default:
					w.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
					return;
			}
		}
	}
}
