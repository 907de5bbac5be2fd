/*
 * Decoding parses with JsonDocument and copies its tree recursively through ToObject. Encoding
 * walks a value recursively through Write into a Utf8JsonWriter, and Utf8JsonWriterText turns the
 * writer's UTF-8 bytes into the returned string when disposed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Libraries
{
	/// <summary>
	/// JSON to and from plain collections: objects are Hashtable, arrays ArrayList, numbers double,
	/// plus string, bool and null. The parsing itself is System.Text.Json's.
	/// </summary>
	public class JSON
	{
		/// <summary>
		/// Returns null when the text is not valid JSON.
		/// </summary>
		public static object JsonDecode(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				// The tree is copied into plain collections inside the using block because
				// JsonElement values stop being valid once the document is disposed.
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				// Only parse failures are caught; a literal "null" text also decodes to null.
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					// A repeated key keeps its last value, since the indexer overwrites.
					table[p.Name] = ToObject(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				// Every number becomes a double, so 3 decodes as 3.0.
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static string JsonEncode(object json)
		{
			StringBuilder sb = new StringBuilder();
			// sb is filled only when the wrapper is disposed at the end of this block, so it is
			// read after it.
			using (Utf8JsonWriterText writer = new Utf8JsonWriterText(sb))
			{
				Write(writer.Writer, json);
			}
			return sb.ToString();
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null)
			{
				w.WriteNullValue();
			}
			else if (value is string || value is char)
			{
				// Strings are tested before IEnumerable, which string implements and which would
				// otherwise write it as an array.
				w.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				w.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				// Dictionaries come before IEnumerable for the same reason and become objects
				// keyed by each key's ToString.
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(w, item);
				}
				w.WriteEndArray();
			}
			else if (value is IConvertible)
			{
				// Other convertible values, such as int 5 or float 1.5, are written as JSON
				// numbers through a double conversion.
				w.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			else
			{
				w.WriteStringValue(value.ToString());
			}
		}

		sealed class Utf8JsonWriterText : IDisposable
		{
			readonly System.IO.MemoryStream mStream = new System.IO.MemoryStream();
			readonly StringBuilder mTarget;
			public readonly Utf8JsonWriter Writer;

			public Utf8JsonWriterText(StringBuilder target)
			{
				mTarget = target;
				Writer = new Utf8JsonWriter(mStream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			}

			public void Dispose()
			{
				// Flushing moves buffered bytes into the stream before they are decoded and
				// appended.
				Writer.Flush();
				mTarget.Append(Encoding.UTF8.GetString(mStream.ToArray()));
				Writer.Dispose();
			}
		}
	}
}
