// Stand-in for Unity's Application and Screen: scene loading through EngineHost, paths from settings, host-set device state.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		// Set by the host; the game only reads it.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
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
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Screen
	{
		// Portrait 640x960, the size the game's art is laid out for; the host may change it.
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
		internal static void Reset() { width = 640; height = 960; }
	}
}
