// Stand-in for the Unity engine: Bounds (axis-aligned box).
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 mCenter, mExtents;

		public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }

		/// <summary>
		/// Read-only here; Unity's center, size and extents can also be set.
		/// </summary>
		public Vector3 center { get { return mCenter; } }
		public Vector3 size { get { return mExtents * 2f; } }
		public Vector3 extents { get { return mExtents; } }
		public Vector3 min { get { return mCenter - mExtents; } }
		public Vector3 max { get { return mCenter + mExtents; } }

		public void SetMinMax(Vector3 min, Vector3 max) { mExtents = (max - min) * 0.5f; mCenter = min + mExtents; }

		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }

		public override string ToString() { return "Center: " + mCenter + ", Extents: " + mExtents; }
	}
}
