// Stand-in for Boomlagoon JSON's JSONValue: one JSON value (string, number, object, array, boolean or null).
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type)
		{
			Type = type;
		}

		public JSONValue(string str)
		{
			Type = str == null ? JSONValueType.Null : JSONValueType.String;
			Str = str;
		}

		public JSONValue(double number)
		{
			Type = JSONValueType.Number;
			Number = number;
		}

		public JSONValue(JSONObject obj)
		{
			Type = obj == null ? JSONValueType.Null : JSONValueType.Object;
			Obj = obj;
		}

		public JSONValue(JSONArray array)
		{
			Type = array == null ? JSONValueType.Null : JSONValueType.Array;
			Array = array;
		}

		public JSONValue(bool boolean)
		{
			Type = JSONValueType.Boolean;
			Boolean = boolean;
		}

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

		public override string ToString()
		{
			return Json.Write(this);
		}

		internal static JSONValue FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.String: return new JSONValue(e.GetString());
				case JsonValueKind.Number: return new JSONValue(e.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				case JsonValueKind.Object: return new JSONValue(JSONObject.FromElement(e));
				case JsonValueKind.Array: return new JSONValue(JSONArray.FromElement(e));
				default: return new JSONValue(JSONValueType.Null);
			}
		}

		internal void WriteTo(Utf8JsonWriter w)
		{
			switch (Type)
			{
				case JSONValueType.String: w.WriteStringValue(Str); break;
				// Utf8JsonWriter throws an ArgumentException for NaN or infinity, so such a number
				// cannot be written by this stub, while Boomlagoon writes the number's own text.
				case JSONValueType.Number: w.WriteNumberValue(Number); break;
				case JSONValueType.Boolean: w.WriteBooleanValue(Boolean); break;
				case JSONValueType.Object: Obj.WriteTo(w); break;
				case JSONValueType.Array: Array.WriteTo(w); break;
				default: w.WriteNullValue(); break;
			}
		}
	}

	internal static class Json
	{
		internal static JsonDocument Parse(string text)
		{
			if (text == null)
			{
				return null;
			}
			try
			{
				return JsonDocument.Parse(text);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		internal static string Write(JSONValue value)
		{
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				value.WriteTo(w);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}
}
