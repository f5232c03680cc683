// Stand-in for Unity's Input: touches and keys set by the host between frames; the mouse is never pressed and the device lies flat.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.position = position; this.phase = phase;
		}
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public sealed class Input
	{
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

		// Host side: what the frames that follow see, until changed.
		public static void SimulateTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }
		public static void SimulateKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		// Called by the engine core at the end of every frame: a key's "down" lasts one frame.
		internal static void EndFrame()
		{
			keysBefore.Clear(); keysBefore.UnionWith(keys);
		}

		// Called by EngineHost.Reset.
		internal static void Reset()
		{
			current = new Touch[0];
			keys.Clear(); keysBefore.Clear();
		}

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
	}
}
