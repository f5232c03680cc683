// Stand-in for Unity's Input: touches, mouse, keys and acceleration, all set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId; this.position = position; this.deltaPosition = deltaPosition; this.phase = phase;
		}
		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
		public int tapCount { get { return 1; } }
		public float deltaTime { get { return Time.deltaTime; } }
	}

	public sealed class Input
	{
		static Touch[] current = new Touch[0];
		static Vector3 mouse, accel = new Vector3(0f, 0f, -1f);
		static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

		// Host side: what the frames that follow see, until changed.
		public static void SimulateTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }
		public static void SimulateMouse(Vector3 position, bool button0Down) { mouse = position; buttons[0] = button0Down; }
		public static void SimulateKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SimulateAcceleration(Vector3 acceleration) { accel = acceleration; }

		// Called by the engine core at the end of every frame: "down"/"up" last one frame.
		internal static void EndFrame()
		{
			for (int i = 0; i < buttons.Length; i++) buttonsBefore[i] = buttons[i];
			keysBefore.Clear(); keysBefore.UnionWith(keys);
		}

		// Called by EngineHost.Reset.
		internal static void Reset()
		{
			current = new Touch[0]; mouse = Vector3.zero; accel = new Vector3(0f, 0f, -1f);
			for (int i = 0; i < buttons.Length; i++) buttons[i] = buttonsBefore[i] = false;
			keys.Clear(); keysBefore.Clear();
		}

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return accel; } }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !buttonsBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && buttonsBefore[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && keysBefore.Contains(key); }
	}
}
