// Stand-in for Unity's Resources: assets the host registers, the game's text data from <app>/Resources, blank placeholders for art and sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		internal static void Register(string path, Object asset) { registered[Norm(path)] = asset; }
		internal static void Clear() { registered.Clear(); loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			Type type = systemTypeInstance ?? typeof(Object);
			if (registered.TryGetValue(path, out Object asset)) return Match(asset, type);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(path);
				if (text != null) return text;
			}
			// A path that nothing matches ends in a blank asset here, a texture or, under Sounds/,
			// an audio clip; Unity's Load returns null for a missing path.
			if (type == typeof(Object)) type = path.StartsWith("Sounds/", StringComparison.OrdinalIgnoreCase) ? typeof(AudioClip) : typeof(Texture2D);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsAbstract)
				return null;
			return Placeholder(path, type);
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			List<string> keys = new List<string>();
			foreach (string k in registered.Keys)
				if (path.Length == 0 || k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) keys.Add(k);
			keys.Sort(StringComparer.OrdinalIgnoreCase);
			List<Object> result = new List<Object>();
			foreach (string k in keys) { Object o = Match(registered[k], systemTypeInstance); if (o != null) result.Add(o); }
			return result.ToArray();
		}

		/// <summary>
		/// UnloadAsset frees nothing and UnloadUnusedAssets is finished at once; in Unity both
		/// release memory, the second asynchronously.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		// A registered prefab answers a component type with its component, as Unity does.
		static Object Match(Object asset, Type type)
		{
			if (asset == null || type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return null;
		}

		static TextAsset LoadText(string path)
		{
			if (loaded.TryGetValue("text:" + path, out Object o)) return (TextAsset)o;
			string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in textExtensions)
			{
				if (!File.Exists(baseName + ext)) continue;
				byte[] bytes = File.ReadAllBytes(baseName + ext);
				TextAsset t = new TextAsset { name = Path.GetFileName(path), textValue = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF') };
				loaded["text:" + path] = t;
				return t;
			}
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object o) && o) return o;
			o = Cloner.Create(type) as Object;
			if (o == null) return null;
			o.name = Path.GetFileName(path);
			loaded[key] = o;
			return o;
		}
	}
}
