// Stand-in for Unity's WWW, WWWForm, AsyncOperation and AssetBundle: real HTTP over System.Net.Http; bundles in a small text format (see AssetBundle).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task run;
		byte[] data = new byte[0];
		string err;
		Texture2D tex;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			run = Fetch(url, form);
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using (var resp = form == null ? await http.GetAsync(url, cancel.Token)
					: await http.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token))
				{
					data = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e is OperationCanceledException ? "Request aborted" : e.InnerException != null ? e.InnerException.Message : e.Message; }
		}

		public string url { get; private set; }
		// The first time a frame asks, the request is waited for (the servers are local), so runs repeat exactly.
		public bool isDone { get { try { run.Wait(); } catch (AggregateException) { } return true; } }
		public float progress { get { return run.IsCompleted ? 1f : 0f; } }
		public string error { get { return isDone ? err : null; } }
		public byte[] bytes { get { return isDone ? data : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(data) : ""; } }
		// No images are decoded: a placeholder texture named after the URL, its height from a PNG header when there is one.
		public Texture2D texture
		{
			get
			{
				if (tex == null && isDone)
				{
					tex = new Texture2D { name = url };
					if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
					{
						tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
					}
				}
				return tex;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose() { if (!run.IsCompleted) cancel.Cancel(); }

		// As Unity does: form encoding, spaces as '+'.
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	// Bundle format (UTF-8 text, what the content server stand-in serves), one statement per line:
	//   AssetBundle                first line, else the bytes are not a bundle
	//   object <name>              a new asset GameObject (a prefab, not in the scene)
	//   component <Type>           adds a component of that type (full or short name) to the last object
	//   <member> = <value>         sets a field/property of the last component: string, number, bool, enum,
	//                              or an Object: an object of this bundle by name, else Resources.Load(value, type)
	// Blank lines and lines starting with '#' are skipped.
	public sealed class AssetBundle : Object
	{
		readonly List<GameObject> objects = new List<GameObject>();

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			var request = new AssetBundleCreateRequest { isDone = true };
			var lines = binary == null ? new string[0] : Encoding.UTF8.GetString(binary).Replace("\r", "").Split('\n');
			if (lines.Length == 0 || lines[0].Trim() != "AssetBundle") return request;
			var bundle = new AssetBundle();
			var sets = new List<KeyValuePair<Component, string>>();
			GameObject go = null;
			Component comp = null;
			foreach (var raw in lines)
			{
				var line = raw.Trim();
				if (line.Length == 0 || line[0] == '#' || line == "AssetBundle") continue;
				if (line.StartsWith("object ")) { go = EngineHost.NewPrefab(line.Substring(7).Trim()); bundle.objects.Add(go); comp = null; }
				else if (line.StartsWith("component ") && go != null) comp = go.AddComponent(FindType(line.Substring(10).Trim()));
				else if (comp != null && line.Contains("=")) sets.Add(new KeyValuePair<Component, string>(comp, line));
			}
			foreach (var s in sets) bundle.Set(s.Key, s.Value);
			request.assetBundle = bundle;
			return request;
		}

		static Type FindType(string name)
		{
			var t = Engine.FindType(name);
			if (t == null) throw new ArgumentException("AssetBundle: no component type " + name);
			return t;
		}

		void Set(Component c, string line)
		{
			int eq = line.IndexOf('=');
			string member = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			var f = c.GetType().GetField(member, flags);
			var p = f == null ? c.GetType().GetProperty(member, flags) : null;
			var type = f != null ? f.FieldType : p != null ? p.PropertyType : null;
			if (type == null) throw new ArgumentException("AssetBundle: no member " + member + " on " + c.GetType().Name);
			object v;
			if (type == typeof(string)) v = value;
			else if (type.IsEnum) v = Enum.Parse(type, value);
			else if (type == typeof(bool)) v = bool.Parse(value);
			else if (typeof(Object).IsAssignableFrom(type)) v = Find(value, type);
			else v = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
		}

		Object Find(string name, Type type)
		{
			foreach (var go in objects)
				if (go.name == name) return type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
			return Resources.Load(name, type);
		}

		public Object[] LoadAll(Type type)
		{
			var found = new List<Object>();
			foreach (var go in objects)
				if (type == typeof(GameObject)) found.Add(go);
				else { var c = go.GetComponent(type); if (c) found.Add(c); }
			return found.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var go in objects) DestroyImmediate(go);
			objects.Clear();
		}
	}
}
