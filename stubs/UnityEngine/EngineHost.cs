// Stand-in for Unity's player loop: EngineHost is what the host drives (scenes, frames, resources, prefs);
// Engine keeps the scene's objects and runs the lifecycle; Messages finds and calls methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string prefsPath;

		public static void RegisterScene(string name, int index, Action build) { Engine.scenes.Add(new Engine.Scene { name = name, index = index, build = build }); }
		public static void Frame(float dt) { Engine.Frame(dt); }
		public static void SendApplicationPause(bool paused) { Engine.CallAll("OnApplicationPause", paused); }
		public static void SendApplicationQuit() { Engine.CallAll("OnApplicationQuit", null); }
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }
		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

		public static string PrefsPath
		{
			get
			{
				if (prefsPath != null) return prefsPath;
				string env = Environment.GetEnvironmentVariable("GAME_PREFS_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(".", ".prefs", "playerprefs.txt") : env;
			}
			set { prefsPath = value; PlayerPrefs.ResetCache(); }
		}

		public static void Reset()
		{
			Engine.Reset();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			PlayerPrefs.ResetCache();
			Application.Reset();
			AudioListener.volume = 1f;
			Random.seed = Random.DefaultSeed;
		}

		public static IEnumerable<GameObject> AllSceneObjects()
		{
			foreach (GameObject g in Engine.objects.ToArray()) if (!g.destroyed && !g.IsAsset) yield return g;
		}
	}

	internal static class Engine
	{
		internal sealed class Scene { public string name; public int index; public Action build; }
		internal static readonly List<Scene> scenes = new List<Scene>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		internal static bool inEndOfFrame;
		static Scene pendingScene;
		static bool pendingLoad;

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Console.Error.WriteLine("Exception: " + e);
		}

		// ---- registry and lifecycle ----

		internal static void Register(GameObject g) { if (!g.registered) { g.registered = true; objects.Add(g); } }

		internal static void Track(Component c) { if (c is MonoBehaviour b) behaviours.Add(b); }

		internal static void ComponentAdded(Component c)
		{
			Track(c);
			if (c.go.activeNotified) Activate(c);
		}

		static void Activate(Component c)
		{
			if (!(c is Behaviour b)) return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.awoken)
			{
				b.awoken = true;
				if (mb != null) Messages.Call(mb, "Awake");
			}
			if (b.destroyed || !b.go.activeNotified || !b.enabledValue) return;
			if (mb != null)
			{
				Messages.Call(mb, "OnEnable");
				if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
			}
		}

		static void Deactivate(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			if (mb.awoken && mb.enabledValue) Messages.Call(mb, "OnDisable");
			Coroutines.StopAll(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || !b.go.activeNotified || b.destroyed) return;
			if (b.enabledValue) Activate(b);
			else if (b is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDisable");
		}

		// Brings OnEnable/OnDisable (and first Awake) in line with each object's activeInHierarchy.
		internal static void RefreshActive(GameObject g)
		{
			if (g == null) return;
			bool now = !g.destroyed && g.registered && g.activeInHierarchy && !g.IsAsset;
			if (now != g.activeNotified)
			{
				g.activeNotified = now;
				foreach (Component c in g.components.ToArray())
				{
					if (c.destroyed) continue;
					if (g.activeNotified != now) break;
					if (now) Activate(c); else Deactivate(c);
				}
			}
			foreach (Transform ch in g.tr.children.ToArray()) RefreshActive(ch.go);
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in startQueue.ToArray())
				{
					if (b.destroyed || b.started) { startQueue.Remove(b); b.startQueued = false; continue; }
					if (!b.go.activeNotified || !b.enabledValue) continue;
					startQueue.Remove(b);
					b.startQueued = false;
					b.started = true;
					any = true;
					Messages.Call(b, "Start");
				}
			}
		}

		static void CallRunning(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.enabledValue && b.go.activeNotified) Messages.Call(b, message);
		}

		// A message to every awake behaviour of the scene (OnApplicationPause/Quit).
		internal static void CallAll(string message, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.destroyed || !b.awoken || !b.go.activeNotified) continue;
				MethodInfo m = arg == null ? Messages.Find(b.GetType(), message, 0) : Messages.Find(b.GetType(), message, 1) ?? Messages.Find(b.GetType(), message, 0);
				if (m != null) Messages.Invoke(b, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (IsAssetPart(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static bool IsAssetPart(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.go;
			return g != null && g.IsAsset;
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject g) DestroyObject(g);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.go.activeNotified) Deactivate(mb);
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
				Coroutines.StopAll(mb);
			}
			c.destroyed = true;
			c.go.components.Remove(c);
			behaviours.Remove(c as MonoBehaviour);
		}

		static void DestroyObject(GameObject g)
		{
			if (g.destroyed) return;
			List<GameObject> all = new List<GameObject>();
			Collect(g.tr, all);
			foreach (GameObject x in all)
			{
				bool wasActive = x.activeNotified;
				foreach (Component c in x.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || c.destroyed) continue;
					if (wasActive) Deactivate(mb);
					if (mb.awoken) Messages.Call(mb, "OnDestroy");
					Coroutines.StopAll(mb);
				}
				x.activeNotified = false;
			}
			foreach (GameObject x in all)
			{
				x.destroyed = true;
				foreach (Component c in x.components) { c.destroyed = true; behaviours.Remove(c as MonoBehaviour); }
				objects.Remove(x);
			}
			if (g.tr.parentTr != null) { g.tr.parentTr.children.Remove(g.tr); g.tr.parentTr = null; }
		}

		static void Collect(Transform t, List<GameObject> into) { into.Add(t.go); foreach (Transform c in t.children) Collect(c, into); }

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> e in destroyQueue.ToArray())
			{
				if (e.Value > Time.time) continue;
				destroyQueue.Remove(e);
				try { DestroyNow(e.Key); } catch (Exception ex) { Report(ex); }
			}
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.go;
			if (g != null) g.tr.root.go.keepOnLoad = true;
		}

		// ---- lookups ----

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.activeInHierarchy && !g.IsAsset) yield return g;
		}

		internal static IEnumerable<Object> FindOfType(Type type)
		{
			foreach (GameObject g in ActiveObjects())
				foreach (Component c in g.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		internal static GameObject FindByName(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in ActiveObjects())
			{
				Transform t = g.tr;
				bool ok = true;
				for (int i = parts.Length - 1; i >= 0 && ok; i--) { if (t == null || t.go.name != parts[i]) ok = false; else t = t.parentTr; }
				if (ok && (!path.StartsWith("/") || t == null)) return g;
			}
			return null;
		}

		internal static Type FindType(string name)
		{
			if (typesByName.TryGetValue(name, out Type t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type x in types)
					if (x != null && typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name)) { t = x; break; }
				if (t != null) break;
			}
			typesByName[name] = t;
			return t;
		}

		// ---- scenes ----

		internal static void LoadLevel(string name, int index)
		{
			Scene s = scenes.Find(x => name != null ? x.name == name : x.index == index);
			if (s == null) { Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it is not registered."); return; }
			// As in Unity, the load takes effect at the end of the frame (a tap's handler runs to its end first).
			pendingScene = s; pendingLoad = true;
		}

		static void DoLoad(Scene s)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parentTr == null && !g.keepOnLoad && !g.IsAsset) DestroyObject(g);
			Application.loadedLevelName = s.name;
			Application.loadedLevel = s.index;
			try { s.build?.Invoke(); } catch (Exception e) { Report(e); }
			CallAll("OnLevelWasLoaded", s.index);  // after the new scene's Awakes, before its Starts, as Unity does
		}

		// ---- the frame ----

		internal static void Frame(float dt)
		{
			RunDestroys();  // those asked for between frames (the host's taps) go before this frame runs
			Time.Advance(dt);
			RunStarts();
			float step = Time.FixedStep;
			while (step > 0f && Time.fixedTimeValue + step <= Time.timeValue)
			{
				Time.fixedTimeValue += step;
				Time.inFixed = true;
				try
				{
					RunStarts();
					CallRunning("FixedUpdate");
					try { Physics.Simulate(step); } catch (Exception e) { Report(e); }
				}
				finally { Time.inFixed = false; }
			}
			RunStarts();
			CallRunning("Update");
			Coroutines.Run(false);
			Invokes.Run();
			RunStarts();
			CallRunning("LateUpdate");
			RunDestroys();
			inEndOfFrame = true;
			try { Coroutines.Run(true); } finally { inEndOfFrame = false; }
			RunDestroys();
			Input.EndFrame();
			while (pendingLoad)
			{
				pendingLoad = false;
				DoLoad(pendingScene);
			}
		}

		internal static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parentTr == null) { try { DestroyObject(g); } catch (Exception e) { Report(e); } }
			objects.Clear();
			behaviours.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			pendingLoad = false;
			pendingScene = null;
			inEndOfFrame = false;
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The method of that name and parameter count on the type or a base type, private ones included.
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (cache.TryGetValue(key, out MethodInfo m)) return m;
			m = null;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argCount) { m = x; break; }
			cache[key] = m;
			return m;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (Exception e) { Engine.Report(e); return null; }
		}

		// A lifecycle message; an IEnumerator result runs as a coroutine (as Unity does for Start).
		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Find(b.GetType(), name, 0);
			if (m == null) return;
			// Any lifecycle message sent through here that returns an IEnumerator runs as a
			// coroutine, Awake and Update included. Unity accepts that only for Start and reports
			// an error for a coroutine Update.
			if (Invoke(b, m, null) is IEnumerator e) Coroutines.Start(b, e, null);
		}

		static bool SendTo(GameObject g, string name, object value, bool hasValue)
		{
			if (g.destroyed || !g.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || c.destroyed) continue;
				MethodInfo m = null;
				if (hasValue)
				{
					m = Find(b.GetType(), name, 1);
					if (m != null && value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
				}
				m = m ?? Find(b.GetType(), name, 0);
				if (m == null) continue;
				any = true;
				Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return any;
		}

		static void Check(bool any, string name, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
		{
			Check(SendTo(g, name, value, hasValue), name, options);
		}

		internal static void Upwards(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = g.tr; t != null; t = t.parentTr) any |= SendTo(t.go, name, value, hasValue);
			Check(any, name, options);
		}

		internal static void Broadcast(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
		{
			Check(BroadcastTo(g.tr, name, value, hasValue), name, options);
		}

		static bool BroadcastTo(Transform t, string name, object value, bool hasValue)
		{
			bool any = SendTo(t.go, name, value, hasValue);
			foreach (Transform c in t.children.ToArray()) any |= BroadcastTo(c, name, value, hasValue);
			return any;
		}
	}
}
