// Stand-in for Unity's Application and Screen: scene loading through EngineHost, paths from settings, a fixed network and screen.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isPlaying { get { return true; } }
		// The servers are local: always reachable.
		public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Not Unity API: lets the host see that the game asked to quit.
		public static bool quitRequested { get; private set; }

		// Folder from env GAME_DATA_PATH, else ./.data (created on first use).
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? ".data" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		public static void LoadLevel(string name) { Engine.LoadLevel(name, -1); }
		public static void LoadLevel(int index) { Engine.LoadLevel(null, index); }
		public static void Quit() { if (quitRequested) return; quitRequested = true; EngineHost.SendApplicationQuit(); }
		public static void OpenURL(string url) { }

		internal static void Reset()
		{
			loadedLevelName = "";
			loadedLevel = -1;
			quitRequested = false;
		}
	}

	public static class Screen
	{
		// Portrait 640x960, the size the game's art is laid out for.
		public static int width { get; } = 640;
		public static int height { get; } = 960;
	}
}
