// Stand-in for the Unity engine: Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return _bytes; } }
	}

	/// <summary>
	/// Load(path): a prefab registered through Engine.RegisterPrefab; else a text asset from
	/// &lt;AppContext.BaseDirectory&gt;/Resources/&lt;path&gt;.*; else a blank placeholder of the asked type
	/// (an empty, non-live GameObject for GameObject and for the untyped Load). Repeated loads give the same asset.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

		internal static void Reset() { _registered.Clear(); _loaded.Clear(); }

		static string Dir { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// The folder for a path, its names matched without regard to case (as Unity's Resources); null if missing.
		static string Folder(string path)
		{
			string dir = Dir;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) : null;
				if (dir == null) return null;
			}
			return Directory.Exists(dir) ? dir : null;
		}

		static string FileFor(string path)
		{
			int slash = path.LastIndexOf('/');
			string dir = Folder(slash < 0 ? "" : path.Substring(0, slash)), file = path.Substring(slash + 1);
			return dir == null ? null : Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		static Object Load(string path, Type type)
		{
			if (_registered.TryGetValue(path, out Object reg))
			{
				if (type.IsInstanceOfType(reg)) return reg;
				if (reg is GameObject rgo && typeof(Component).IsAssignableFrom(type)) return rgo.GetComponent(type);
			}
			if (_loaded.TryGetValue((path, type), out Object done)) return done;
			string file = type.IsAssignableFrom(typeof(TextAsset)) ? FileFor(path) : null;
			Object asset;
			if (file != null) asset = new TextAsset(File.ReadAllBytes(file));
			else if (type == typeof(Object) || type == typeof(GameObject)) asset = Engine.Asset(() => new GameObject());
			else if (typeof(Component).IsAssignableFrom(type)) asset = Engine.Asset(() => new GameObject()).AddComponent(type);
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			return _loaded[(path, type)] = asset;
		}

		/// <summary>The registered assets and text files under the folder that are of the asked type.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (var kv in _registered.OrderBy(kv => kv.Key, StringComparer.Ordinal))
				if ((kv.Key == path || kv.Key.StartsWith(prefix)) && kv.Value is T t) found.Add(t);
			string dir = Folder(path);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && dir != null)
				foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
					found.Add(Load<T>(prefix + Path.GetFileNameWithoutExtension(f)));
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
	}
}
