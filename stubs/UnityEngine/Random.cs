// Stand-in for the Unity engine: Random (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random sRng = new System.Random();
		private static int sSeed;

		public static int seed
		{
			get { return sSeed; }
			set { sSeed = value; sRng = new System.Random(value); }
		}

		public static float value { get { return (float)(sRng.Next(0, 16777217) / 16777216.0); } }

		public static int Range(int min, int max) { return max <= min ? min : sRng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(value); return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r); }
		}
		public static Vector3 onUnitSphere
		{
			get { float z = Range(-1f, 1f), a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(1f - z * z); return new Vector3(MathF.Cos(a) * r, MathF.Sin(a) * r, z); }
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * MathF.Pow(value, 1f / 3f); } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
