// Stand-in for the Unity engine: Rect (x, y from the top-left in GUI space).
using System;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		private float mX, mY, mWidth, mHeight;

		public Rect(float left, float top, float width, float height) { mX = left; mY = top; mWidth = width; mHeight = height; }

		public static Rect MinMaxRect(float left, float top, float right, float bottom) { return new Rect(left, top, right - left, bottom - top); }

		/// <summary>
		/// Unity's Rect has setters for x, y, width, height and the min and max edges, but this
		/// stub's values are fixed once it is constructed.
		/// </summary>
		public float x { get { return mX; } }
		public float y { get { return mY; } }
		public float width { get { return mWidth; } }
		public float height { get { return mHeight; } }

		public float xMin { get { return mX; } }
		public float yMin { get { return mY; } }
		public float xMax { get { return mX + mWidth; } }
		public float yMax { get { return mY + mHeight; } }

		public Vector2 position { get { return new Vector2(mX, mY); } }
		public Vector2 size { get { return new Vector2(mWidth, mHeight); } }
		public Vector2 center { get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains(new Vector2(p.x, p.y)); }

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect o) { return mX.Equals(o.mX) && mY.Equals(o.mY) && mWidth.Equals(o.mWidth) && mHeight.Equals(o.mHeight); }
		public override bool Equals(object o) { return o is Rect r && Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(mX, mY, mWidth, mHeight); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight); }
	}
}
