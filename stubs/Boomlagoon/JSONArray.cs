// Stand-in for Boomlagoon JSON's JSONArray: a JSON array of values, parsed and written through System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONArray : IEnumerable<JSONValue>
	{
		private readonly List<JSONValue> values = new List<JSONValue>();

		public JSONValue this[int index]
		{
			get { return values[index]; }
			set { values[index] = value; }
		}

		public int Length
		{
			get { return values.Count; }
		}

		public void Add(JSONValue value)
		{
			values.Add(value);
		}

		public static JSONArray Parse(string text)
		{
			using (var doc = Json.Parse(text))
			{
				if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Array)
				{
					return null;
				}
				return FromElement(doc.RootElement);
			}
		}

		internal static JSONArray FromElement(JsonElement e)
		{
			var array = new JSONArray();
			foreach (var item in e.EnumerateArray())
			{
				array.values.Add(JSONValue.FromElement(item));
			}
			return array;
		}

		internal void WriteTo(Utf8JsonWriter w)
		{
			w.WriteStartArray();
			foreach (var value in values)
			{
				if (value == null)
				{
					w.WriteNullValue();
				}
				else
				{
					value.WriteTo(w);
				}
			}
			w.WriteEndArray();
		}

		public override string ToString()
		{
			return Json.Write(new JSONValue(this));
		}

		public IEnumerator<JSONValue> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
