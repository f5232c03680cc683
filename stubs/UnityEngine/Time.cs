// Stand-in for Unity's Time: simulated clocks advanced by EngineHost.Frame (never the wall clock).
namespace UnityEngine
{
	public static class Time
	{
		internal static float timeValue, deltaValue, realValue, fixedTimeValue, levelLoadTime;
		internal static bool inFixed;
		static float scale = 1f;

		public static float time { get { return inFixed ? fixedTimeValue : timeValue; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : deltaValue; } }
		public static float fixedTime { get { return fixedTimeValue; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return realValue; } }
		public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			realValue += dt;
			deltaValue = dt * scale;
			timeValue += deltaValue;
		}

		internal static void Reset()
		{
			timeValue = deltaValue = realValue = fixedTimeValue = levelLoadTime = 0f;
			inFixed = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
