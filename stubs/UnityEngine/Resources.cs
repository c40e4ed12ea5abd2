// Stand-in for Unity's Resources and TextAsset (UnityEngine): files under ResourcesPath, host-registered prefabs, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] data = new byte[0];

		public TextAsset() { }
		internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }

		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static string root = DefaultRoot();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		private static string DefaultRoot() { return Path.Combine(AppContext.BaseDirectory, "Resources"); }

		internal static void ClearCache() { cache.Clear(); }

		internal static void Reset()
		{
			prefabs.Clear();
			cache.Clear();
			root = DefaultRoot();
		}

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string key = path + "|" + (type == null ? "" : type.FullName);
			Object found;
			if (cache.TryGetValue(key, out found) && found) return found;

			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && prefab)
			{
				if (type == null || type == typeof(Object) || type == typeof(GameObject)) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			}

			if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
				{
					found = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
					cache[key] = found;
					return found;
				}
			}

			// Missing art, sound and prefabs: a blank placeholder of the asked type.
			string name = path.Substring(path.LastIndexOf('/') + 1);
			// Unity's Resources.Load gives null for a path it cannot find. Here only abstract
			// types give null; any other type gets a blank object named after the path's last
			// part, cached like a found asset.
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
				found = EngineHost.CreatePrefab(name);
			else if (typeof(Component).IsAssignableFrom(type))
				found = EngineHost.CreatePrefab(name).GetComponent(type);
			else if (type.IsAbstract)
				return null;
			else
			{
				found = (Object)Activator.CreateInstance(type, true);
				found.name = name;
			}
			cache[key] = found;
			return found;
		}

		private static string FindFile(string path)
		{
			string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			List<string> files = new List<string>(Directory.GetFiles(dir));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
				if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
			return null;
		}
	}
}
