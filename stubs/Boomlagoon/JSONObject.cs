// Stand-in for Boomlagoon JSON's JSONObject: a JSON object of named values, parsed and written through System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public JSONValue this[string key]
		{
			get { return GetValue(key); }
			set { values[key] = value; }
		}

		public void Add(string key, JSONValue value)
		{
			values[key] = value;
		}

		public void Remove(string key)
		{
			values.Remove(key);
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		public JSONValue GetValue(string key)
		{
			JSONValue value;
			values.TryGetValue(key, out value);
			return value;
		}

		public string GetString(string key)
		{
			var value = GetValue(key);
			// A missing key gives null in this stub, while Boomlagoon's GetString logs an error
			// and gives an empty string.
			return value == null ? null : value.Str;
		}

		public double GetNumber(string key)
		{
			var value = GetValue(key);
			// Like Boomlagoon this gives NaN for a missing key, but it logs no error.
			return value == null ? double.NaN : value.Number;
		}

		public JSONObject GetObject(string key)
		{
			var value = GetValue(key);
			return value == null ? null : value.Obj;
		}

		public JSONArray GetArray(string key)
		{
			var value = GetValue(key);
			return value == null ? null : value.Array;
		}

		public static JSONObject Parse(string text)
		{
			using (var doc = Json.Parse(text))
			{
				if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					return null;
				}
				return FromElement(doc.RootElement);
			}
		}

		internal static JSONObject FromElement(JsonElement e)
		{
			var obj = new JSONObject();
			foreach (var p in e.EnumerateObject())
			{
				obj.values[p.Name] = JSONValue.FromElement(p.Value);
			}
			return obj;
		}

		internal void WriteTo(Utf8JsonWriter w)
		{
			w.WriteStartObject();
			foreach (var pair in values)
			{
				w.WritePropertyName(pair.Key);
				if (pair.Value == null)
				{
					w.WriteNullValue();
				}
				else
				{
					pair.Value.WriteTo(w);
				}
			}
			w.WriteEndObject();
		}

		public override string ToString()
		{
			return Json.Write(new JSONValue(this));
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
