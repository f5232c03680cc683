// Stand-in for Unity's Debug: messages go to stderr only when the env var GAME_LOG is set.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static bool On { get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG")); } }
		static void Write(string kind, object message) { if (On) Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString())); }
		/// <summary>
		/// This is always false here, while Unity returns true in the Editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
	}
}
