// Stand-in for Unity's PlayerPrefs (UnityEngine): int and string keys kept in one JSON file (EngineHost.PlayerPrefsPath); Save writes it.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static string path;
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		private class Stored
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		internal static void Load()
		{
			values.Clear();
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
			Stored s = JsonSerializer.Deserialize<Stored>(File.ReadAllText(path));
			if (s == null) return;
			if (s.ints != null) foreach (var p in s.ints) values[p.Key] = p.Value;
			if (s.strings != null) foreach (var p in s.strings) values[p.Key] = p.Value;
		}

		public static void Save()
		{
			// With no path set, Save writes nothing and the values live only in memory, whereas
			// Unity's PlayerPrefs always writes to the platform's storage.
			if (string.IsNullOrEmpty(path)) return;
			Stored s = new Stored();
			foreach (var p in values)
			{
				if (p.Value is int) s.ints[p.Key] = (int)p.Value;
				else s.strings[p.Key] = (string)p.Value;
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(path, JsonSerializer.Serialize(s));
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }

		public static int GetInt(string key)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : 0;
		}
		public static string GetString(string key)
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : "";
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
	}
}
