// Stand-in for Unity's Random: one seedable generator (fixed default seed so runs repeat).
namespace UnityEngine
{
	public static class Random
	{
		internal const int DefaultSeed = 12345;
		static int seedValue = DefaultSeed;
		static System.Random rng = new System.Random(DefaultSeed);

		public static int seed { get { return seedValue; } set { seedValue = value; rng = new System.Random(value); } }
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// Max never comes back here, as NextDouble stays below 1; Unity's includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
	}
}
