// Stand-in for Unity's Time: simulated clocks advanced by EngineHost.Frame (never the wall clock).
namespace UnityEngine
{
	public static class Time
	{
		internal static float timeValue, deltaValue, realValue, fixedTimeValue;
		internal static bool inFixed;
		static float scale = 1f;
		internal const float FixedStep = 0.02f;

		public static float time { get { return inFixed ? fixedTimeValue : timeValue; } }
		public static float deltaTime { get { return inFixed ? FixedStep : deltaValue; } }
		public static float realtimeSinceStartup { get { return realValue; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			realValue += dt;
			// There is no cap here; Unity limits deltaTime to maximumDeltaTime.
			deltaValue = dt * scale;
			timeValue += deltaValue;
		}

		internal static void Reset()
		{
			timeValue = deltaValue = realValue = fixedTimeValue = 0f;
			inFixed = false;
			scale = 1f;
			frameCount = 0;
		}
	}
}
