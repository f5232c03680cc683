// Stand-in for Unity's Android bridge (AndroidJavaObject/Class, AndroidJNI), SystemInfo, GUI and Profiler: there is no Android here; answers are set by the host, GUI draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

		// Host side: what "<className>.<member>" (a method or static field) answers; unset: null/0/false, or a fresh
		// stand-in object where a Java object is wanted. A Func<object[], object> is called with the call's arguments.
		public static void SetAnswer(string className, string member, object answer) { answers[className + "." + member] = answer; }
		public static void ClearAnswers() { answers.Clear(); Calls.Clear(); }
		// Host side: every call made, as "<className>.<method>(arg, ...)".
		public static readonly List<string> Calls = new List<string>();

		public string className { get; private set; }

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		object Answer(string member, object[] args, Type type)
		{
			Calls.Add(className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ")");
			object a;
			if (answers.TryGetValue(className + "." + member, out a))
			{
				var f = a as Func<object[], object>;
				return f != null ? f(args) : a;
			}
			if (type == null || !type.IsValueType) return typeof(AndroidJavaObject).IsAssignableFrom(type) ? new AndroidJavaObject(className + "." + member) : null;
			return Activator.CreateInstance(type);
		}

		public void Call(string methodName, params object[] args) { Answer(methodName, args, null); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return (ReturnType)Answer(methodName, args, typeof(ReturnType)); }
		public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)Answer(fieldName, null, typeof(FieldType)); }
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

	// Host-settable device facts.
	public sealed class SystemInfo
	{
		public static string deviceName { get; set; } = "host";
		public static int systemMemorySize { get; set; } = 2048;
		public static int graphicsMemorySize { get; set; } = 512;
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
