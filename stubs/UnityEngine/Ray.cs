// Stand-in for the Unity engine: Ray (origin and normalized direction).
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 mOrigin, mDirection;

		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }

		/// <summary>
		/// Read-only in this stub; Unity's Ray also lets both be set.
		/// </summary>
		public Vector3 origin { get { return mOrigin; } }
		public Vector3 direction { get { return mDirection; } }

		public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }

		public override string ToString() { return "Origin: " + mOrigin + ", Dir: " + mDirection; }
	}
}
