// Stand-in for the Unity engine: Random (int Range excludes max, float Range includes it).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random sRng = new System.Random();

		public static int seed { set { sRng = new System.Random(value); } }

		public static float value { get { return (float)(sRng.Next(0, 16777217) / 16777216.0); } }

		public static int Range(int min, int max) { return max <= min ? min : sRng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
