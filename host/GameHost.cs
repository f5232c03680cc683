// Unity's part at run time: starts the game at its first scene, runs frames in game time, hands the
// player's taps, touches, swipes and keys to the game, and reports what is on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameHost : IDisposable
{
	public const float Dt = 1f / 30f;
	const int SettleFrames = 3;

	// The screen as last reported, and what changed since, frame by frame.
	static Screenshot last;
	static StringBuilder changes = new StringBuilder();
	public bool Quit { get; private set; }

	public GameHost(string prefsPath)
	{
		EngineHost.Reset();
		FreshStatics();
		if (prefsPath != null)
			EngineHost.PrefsPath = prefsPath;
		Scenes.Register();
		Application.LoadLevel(0);
		last = new Screenshot();
		Settle();
		changes.Length = 0;
	}

	// The numbers, flags, texts and references the game keeps in static fields, and what its static
	// lists and tables hold, as they were before any play: each run starts from them, as a new
	// process of the game would.
	static List<KeyValuePair<FieldInfo, object>> statics;
	static List<KeyValuePair<IList, object[]>> lists;
	static List<KeyValuePair<IDictionary, DictionaryEntry[]>> tables;

	static void FreshStatics()
	{
		if (statics != null)
		{
			foreach (KeyValuePair<FieldInfo, object> s in statics)
				s.Key.SetValue(null, s.Value);
			foreach (KeyValuePair<IList, object[]> l in lists)
			{
				l.Key.Clear();
				foreach (object o in l.Value)
					l.Key.Add(o);
			}
			foreach (KeyValuePair<IDictionary, DictionaryEntry[]> d in tables)
			{
				d.Key.Clear();
				foreach (DictionaryEntry e in d.Value)
					d.Key.Add(e.Key, e.Value);
			}
			return;
		}
		statics = new List<KeyValuePair<FieldInfo, object>>();
		lists = new List<KeyValuePair<IList, object[]>>();
		tables = new List<KeyValuePair<IDictionary, DictionaryEntry[]>>();
		foreach (Type t in typeof(GameData).Assembly.GetTypes())
			if (!t.ContainsGenericParameters)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral)
						continue;
					object v = f.GetValue(null);
					if (!f.IsInitOnly)
						statics.Add(new KeyValuePair<FieldInfo, object>(f, v));
					IList list = v as IList;
					IDictionary table = v as IDictionary;
					if (list != null && !list.IsFixedSize)
					{
						object[] items = new object[list.Count];
						list.CopyTo(items, 0);
						lists.Add(new KeyValuePair<IList, object[]>(list, items));
					}
					else if (table != null)
					{
						DictionaryEntry[] entries = new DictionaryEntry[table.Count];
						table.CopyTo(entries, 0);
						tables.Add(new KeyValuePair<IDictionary, DictionaryEntry[]>(table, entries));
					}
				}
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// The screen as it is now, in full.
	public string Show()
	{
		return last.ToString();
	}

	// Runs one command line and returns what it printed.
	public string Execute(string commandLine)
	{
		string[] words = (commandLine ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		string cmd = words[0].ToLowerInvariant();
		string rest = words.Length > 1 ? commandLine.Trim().Substring(words[0].Length).Trim() : "";
		changes.Length = 0;
		try
		{
			switch (cmd)
			{
			case "tap":
				if (!Tap(rest))
					return "no active control " + rest + "\n";
				Settle();
				break;
			case "touch":
				Touch(V(words, 1));
				break;
			case "swipe":
				Swipe(V(words, 1), V(words, 3), F(words, 5));
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
				Input.SimulateKey(key, true);
				Frames(1);
				Input.SimulateKey(key, false);
				Settle();
				break;
			case "wait":
				Frames(Mathf.RoundToInt(F(words, 1) / Dt));
				break;
			case "pause":
				EngineHost.SendApplicationPause(true);
				// What the phone now holds for later: the reminders the game scheduled.
				foreach (AndroidNotification n in AndroidNotificationBinding.Scheduled)
					changes.Append("notification ").Append(n.notificationId).Append(" at ")
						.Append(DateTimeOffset.FromUnixTimeMilliseconds(n.notifyTime).UtcDateTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))
						.Append(" UTC: ").Append(n.alertBody).Append('\n');
				break;
			case "resume":
				EngineHost.SendApplicationPause(false);
				Settle();
				break;
			case "quit":
				EngineHost.SendApplicationQuit();
				Quit = true;
				return "quit\n";
			case "show":
				return last.ToString();
			case "prefs":
				return Prefs(rest);
			default:
				return "unknown command " + cmd + "\n";
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			return "bad command: " + commandLine + "\n";
		}
		if (Application.quitRequested)
		{
			Quit = true;
			changes.Append("quit\n");
		}
		return changes.ToString();
	}

	static float F(string[] words, int i)
	{
		return float.Parse(words[i], CultureInfo.InvariantCulture);
	}

	static Vector2 V(string[] words, int i)
	{
		return new Vector2(F(words, i), F(words, i + 1));
	}

	// A few frames for what a command sets off; passing through "Load" runs on to the next scene.
	static void Settle()
	{
		// Until SettleFrames frames have run in one scene (not "Load") since the last scene change.
		string scene = Application.loadedLevelName;
		for (int i = 0, quiet = 0; i < 60 && quiet < SettleFrames; i++)
		{
			Frames(1);
			quiet = Application.loadedLevelName == scene && scene != "Load" ? quiet + 1 : 0;
			scene = Application.loadedLevelName;
		}
	}

	// Runs n frames, noting after each what changed on screen.
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.Frame(Dt);
			Screenshot now = new Screenshot();
			changes.Append(now.Changes(last));
			last = now;
		}
	}

	// A tap on the active EZ GUI control named name (the newest one when several have that name).
	static bool Tap(string name)
	{
		List<AutoSpriteControlBase> found = new List<AutoSpriteControlBase>();
		foreach (GameObject go in EngineHost.AllSceneObjects())
		{
			AutoSpriteControlBase c = go.GetComponent<AutoSpriteControlBase>();
			if (c != null && go.name == name && go.activeInHierarchy)
				found.Add(c);
		}
		// A finger taps what is on screen: those in a camera's view first (a scroll list's other pages are not).
		List<Camera> cameras = Screenshot.Cameras();
		for (int pass = 0; pass < 2; pass++)
			for (int i = found.Count - 1; i >= 0; i--)
				if (Screenshot.InView(cameras, found[i].transform.position) == (pass == 0) && UIManager.SimulateTap(found[i].gameObject))
					return true;
		return false;
	}

	// A finger down and up at one point of the screen.
	static void Touch(Vector2 p)
	{
		Input.SimulateTouches(new Touch(0, p, Vector2.zero, TouchPhase.Began));
		Frames(1);
		Input.SimulateTouches(new Touch(0, p, Vector2.zero, TouchPhase.Ended));
		Frames(1);
		Input.SimulateTouches();
		Settle();
	}

	// A finger that goes down at p0, moves in a straight line and leaves the screen at p1 after the
	// given time.
	static void Swipe(Vector2 p0, Vector2 p1, float seconds)
	{
		int n = Mathf.Max(1, Mathf.RoundToInt(seconds / Dt));
		Input.SimulateTouches(new Touch(0, p0, Vector2.zero, TouchPhase.Began));
		Frames(1);
		Vector2 before = p0;
		for (int i = 1; i < n; i++)
		{
			Vector2 p = Vector2.Lerp(p0, p1, (float)i / n);
			Input.SimulateTouches(new Touch(0, p, p - before, TouchPhase.Moved));
			Frames(1);
			before = p;
		}
		Input.SimulateTouches(new Touch(0, p1, p1 - before, TouchPhase.Ended));
		Frames(1);
		Input.SimulateTouches();
		Settle();
	}

	// The saved values (the prefs file: type, key, value a line), all or those whose key holds key.
	static string Prefs(string key)
	{
		PlayerPrefs.Save();
		StringBuilder sb = new StringBuilder();
		if (File.Exists(EngineHost.PrefsPath))
		{
			foreach (string line in File.ReadAllLines(EngineHost.PrefsPath))
			{
				string[] p = line.Split('\t');
				if (p.Length == 3 && p[1].IndexOf(key, StringComparison.Ordinal) >= 0)
					sb.Append(p[1]).Append(" = ").Append(p[2]).Append('\n');
			}
		}
		return sb.Length > 0 ? sb.ToString() : "no saved values" + (key.Length > 0 ? " for " + key : "") + "\n";
	}

	// What the player sees: the scene, the popups up, the active controls and the visible texts.
	class Screenshot
	{
		static readonly string[] PopupTypes = { "ChoosePlumberPopup", "ChooseScenePopup", "OptionsPopup", "OffersPopup", "GenericDialog" };

		string scene = Application.loadedLevelName;
		List<string> popups = new List<string>();
		List<string> controls = new List<string>();
		// What a touch can pick on the play field (the box, trophies, unlocks) and where on screen.
		List<string> things = new List<string>();
		List<string> thingsAt = new List<string>();
		// The level and the plumber on the play field; what the player hears.
		List<string> stage = new List<string>();
		// What is in the air (thrown and not yet landed).
		List<string> flying = new List<string>();
		// The trophy room's shelves in view: each trophy, dark until collected, and its "new" mark.
		List<string> shelves = new List<string>();
		// The trophy room's page dots that show, the open page's lit.
		List<string> dots = new List<string>();
		// The coins out and not yet credited, what they are worth, and where a touch collects them.
		int coins, coinsWorth;
		string hitBox = "";
		// The power-ups running on their HUD meters.
		List<string> powerups = new List<string>();
		string sound = "sound " + (AudioListener.volume > 0f ? "on" : "off");
		List<string> music = new List<string>();
		// Texts by object id: "where: text".
		Dictionary<int, string> texts = new Dictionary<int, string>();
		List<int> textOrder = new List<int>();

		public Screenshot()
		{
			List<Camera> cameras = Cameras();
			Camera main = Camera.main;
			// The play field's camera, which the box, trophies, unlocks and the HitBox are picked through.
			List<Camera> field = main != null ? new List<Camera> { main } : new List<Camera>();
			foreach (GameObject go in EngineHost.AllSceneObjects())
			{
				if (go == null || !go.activeInHierarchy)
					continue;
				foreach (AudioSource a in go.GetComponents<AudioSource>())
					if (a.loop && a.isPlaying)
						music.Add(a.clip.name);
				if (go.name == "HitBox" && InView(field, go.transform.position))
					hitBox = ", a touch on the " + At(main, go) + " collects them";
				foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
				{
					if (m == null)
						continue;
					if (m is PopupBase || Array.IndexOf(PopupTypes, m.GetType().Name) >= 0)
						popups.Add(go.name);
					if ((m is MysteryBox || m is Trophy || m is UnlockItem) && InView(field, go.transform.position))
					{
						things.Add(go.name);
						thingsAt.Add(At(main, go));
					}
					Transform spot = go.transform.parent;
					if (m is Trophy && spot != null && spot.parent != null && spot.parent.GetComponent<TrophyShelf>() != null && InView(cameras, go.transform.position))
						shelves.Add(Shelved((Trophy)m, spot));
					if (m is TrophyPopup room && room.DotSpawn != null)
						foreach (GameObject dot in room.DotSpawn)
							if (dot.activeInHierarchy)
								dots.Add(dot.name + (dot.renderer.material.color.a < 1f ? "" : " (lit)"));
					LegObjectTimeout coin = m as LegObjectTimeout;
					if (coin != null && coin.itemType == LegObjectTimeout.ItemType.Coin && !coin.IsInPool)
					{
						coins++;
						coinsWorth += coin.coinValue;
					}
					if (m is PowerUp && go.transform.parent != null && go.transform.parent.GetComponent<PowerupMeter>() != null)
						powerups.Add(go.name.Replace("(Clone)", ""));
					Projectile thrown = m as Projectile;
					if (thrown != null && thrown.myState == Projectile.ProjectileState.Flying)
						flying.Add(thrown.projectileType.ToString());
					if (m is PlumberController || (m is ProbablilityProperties && go.transform.parent == null))
						stage.Add(go.name.Replace("(Clone)", "") + Clip(go.GetComponent<Animation>()));
					AutoSpriteControlBase c = m as AutoSpriteControlBase;
					if (c != null && c.enabled && !c.IsHidden())
						controls.Add(go.name + (UIManager.TakesInput(c) ? "" : " (off)") + Toggle(c as UIStateToggleBtn));
					SpriteText t = m as SpriteText;
					if (t != null && t.enabled && (t.renderer == null || t.renderer.enabled) && t.color.a > 0f && !string.IsNullOrEmpty(t.Text) && go.transform.lossyScale.x != 0f && InView(cameras, go.transform.position))
					{
						int id = go.GetInstanceID();
						texts[id] = Where(go.transform) + ": " + t.Text.Replace("\n", " | ");
						textOrder.Add(id);
					}
				}
			}
			sound += music.Count > 0 ? ", music " + string.Join(", ", music) : ", no music";
		}

		// An object and where it is on the screen of camera c.
		static string At(Camera c, GameObject go)
		{
			Vector3 p = c.WorldToScreenPoint(go.transform.position);
			return go.name + " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
		}

		// A text's place: the control it stands on (a store item's price on its overlay), else its parent.
		static string Where(Transform t)
		{
			for (Transform a = t.parent; a != null; a = a.parent)
				if (a.GetComponent<AutoSpriteControlBase>() != null)
					return a.name + "/" + t.name;
			return t.parent != null ? t.parent.name + "/" + t.name : t.name;
		}

		// The clip an animated thing is playing (the plumber's idles, hit reactions, leg shake).
		static string Clip(Animation a)
		{
			if (a != null)
				foreach (AnimationState s in a)
					if (s.enabled)
						return " " + s.name;
			return "";
		}

		static string Shelved(Trophy t, Transform spot)
		{
			string s = t.trophyName + (t.renderer.material.color.a < 1f ? " (dark)" : "");
			foreach (Transform mark in spot)
				if (mark.name.StartsWith("NewTrophyIcon", StringComparison.Ordinal) && mark.gameObject.activeSelf)
					s += " (new)";
			return s;
		}

		// A toggle's state when its states are named (e.g. On/Off).
		static string Toggle(UIStateToggleBtn t)
		{
			if (t == null || t.StateNum >= t.states.Length || t.states[t.StateNum].name.StartsWith("State ", StringComparison.Ordinal))
				return "";
			return " [" + t.states[t.StateNum].name + "]";
		}

		// The cameras that draw.
		internal static List<Camera> Cameras()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
				if (c.enabled)
					cameras.Add(c);
			return cameras;
		}

		// In front of a camera and inside its picture (pooled objects wait far off screen).
		internal static bool InView(List<Camera> cameras, Vector3 p)
		{
			foreach (Camera c in cameras)
			{
				Vector3 s = c.WorldToScreenPoint(p);
				if (s.z >= c.nearClipPlane && s.z <= c.farClipPlane && s.x >= -1f && s.x <= Screen.width + 1f && s.y >= -1f && s.y <= Screen.height + 1f)
					return true;
			}
			return false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene ").Append(scene).Append('\n');
			sb.Append("popups: ").Append(string.Join(", ", popups)).Append('\n');
			sb.Append("controls: ").Append(string.Join(", ", controls)).Append('\n');
			if (thingsAt.Count > 0)
				sb.Append("things: ").Append(string.Join(", ", thingsAt)).Append('\n');
			if (stage.Count > 0)
				sb.Append("stage: ").Append(string.Join(", ", stage)).Append('\n');
			if (flying.Count > 0)
				sb.Append("flying: ").Append(string.Join(", ", flying)).Append('\n');
			if (shelves.Count > 0)
				sb.Append("shelves: ").Append(string.Join(", ", shelves)).Append('\n');
			if (dots.Count > 0)
				sb.Append("pages: ").Append(string.Join(", ", dots)).Append('\n');
			if (powerups.Count > 0)
				sb.Append("powerups: ").Append(string.Join(", ", powerups)).Append('\n');
			if (coins > 0)
				sb.Append("coins: ").Append(coins).Append(" worth ").Append(coinsWorth).Append(hitBox).Append('\n');
			sb.Append(sound).Append('\n');
			foreach (int id in textOrder)
				sb.Append("text ").Append(texts[id]).Append('\n');
			return sb.ToString();
		}

		public string Changes(Screenshot before)
		{
			StringBuilder sb = new StringBuilder();
			if (scene != before.scene)
				sb.Append("scene ").Append(scene).Append('\n');
			foreach (string p in Minus(before.popups, popups))
				sb.Append("-popup ").Append(p).Append('\n');
			foreach (string p in Minus(popups, before.popups))
				sb.Append("+popup ").Append(p).Append('\n');
			foreach (string c in Minus(before.controls, controls))
				sb.Append("-control ").Append(c).Append('\n');
			foreach (string c in Minus(controls, before.controls))
				sb.Append("+control ").Append(c).Append('\n');
			foreach (string t in Minus(before.things, things))
				sb.Append("-thing ").Append(t).Append('\n');
			foreach (string t in Minus(things, before.things))
				sb.Append("+thing ").Append(t).Append('\n');
			if (string.Join(", ", stage) != string.Join(", ", before.stage))
				sb.Append("stage: ").Append(string.Join(", ", stage)).Append('\n');
			if (string.Join(", ", shelves) != string.Join(", ", before.shelves))
				sb.Append("shelves: ").Append(shelves.Count > 0 ? string.Join(", ", shelves) : "none").Append('\n');
			if (string.Join(", ", powerups) != string.Join(", ", before.powerups))
				sb.Append("powerups: ").Append(powerups.Count > 0 ? string.Join(", ", powerups) : "none").Append('\n');
			if (flying.Count != before.flying.Count)
				sb.Append("flying: ").Append(flying.Count > 0 ? string.Join(", ", flying) : "none").Append('\n');
			if (sound != before.sound)
				sb.Append(sound).Append('\n');
			foreach (int id in before.textOrder)
				if (!texts.ContainsKey(id))
					sb.Append("-text ").Append(before.texts[id]).Append('\n');
			foreach (int id in textOrder)
			{
				string was;
				if (!before.texts.TryGetValue(id, out was) || was != texts[id])
					sb.Append("text ").Append(texts[id]).Append('\n');
			}
			return sb.ToString();
		}

		// The items of a not in b, counting repeats.
		static List<string> Minus(List<string> a, List<string> b)
		{
			List<string> rest = new List<string>(b);
			List<string> result = new List<string>();
			foreach (string s in a)
				if (!rest.Remove(s))
					result.Add(s);
			return result;
		}
	}
}
