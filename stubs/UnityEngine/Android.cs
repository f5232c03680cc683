// Stand-in for Unity's Android bridge (AndroidJavaObject/Class, AndroidJNI), SystemInfo, GUI and Profiler: there is no Android here; every call answers null/0/false (or a fresh stand-in object), GUI draws nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		// A method or static field answers null/0/false, or a fresh stand-in object where a Java object is wanted.
		static object Answer(Type type)
		{
			if (!type.IsValueType) return typeof(AndroidJavaObject).IsAssignableFrom(type) ? new AndroidJavaObject(null) : null;
			return Activator.CreateInstance(type);
		}

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return (ReturnType)Answer(typeof(ReturnType)); }
		public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)Answer(typeof(FieldType)); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public sealed class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	// Fixed device facts.
	public sealed class SystemInfo
	{
		public static string deviceName { get; } = "host";
		public static int systemMemorySize { get; } = 2048;
		public static int graphicsMemorySize { get; } = 512;
	}

	public class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	public sealed class Profiler
	{
		public static bool enabled { get; set; }
		public static bool enableBinaryLog { get; set; }
		public static string logFile { get; set; }
		public static uint usedHeapSize { get { return (uint)GC.GetTotalMemory(false); } }
	}
}
