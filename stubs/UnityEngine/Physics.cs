// Stand-in for the Unity engine: colliders and ray casts. Only BoxColliders take hits: the box is
// center/size in the object's local space, placed by its transform (position, rotation, scale). As in
// Unity, a ray does not hit a box it starts inside of, and layer 2 (Ignore Raycast) is skipped.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the ray to the collider, or a negative value for a miss.
		internal virtual float Intersect(Ray ray) { return -1f; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float d = enabled ? Intersect(ray) : -1f;
			hitInfo = d >= 0f && d <= maxDistance ? new RaycastHit { collider = this, point = ray.GetPoint(d), distance = d } : new RaycastHit();
			return hitInfo.collider != null;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } }

		// Slab test in the box's local space; the ray parameter stays the world distance.
		internal override float Intersect(Ray ray)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float min = center[i] - Mathf.Abs(size[i]) * 0.5f, max = center[i] + Mathf.Abs(size[i]) * 0.5f;
				if (float.IsNaN(o[i]) || float.IsNaN(d[i]))
					return -1f;
				if (d[i] == 0f)
				{
					if (o[i] < min || o[i] > max)
						return -1f;
					continue;
				}
				float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far && near >= 0f ? near : -1f;
		}
	}

	public static class Physics
	{
		const int IgnoreRaycastLayer = 2;

		// Hits nearest first.
		internal static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>())
			{
				RaycastHit hit;
				if (((1 << box.gameObject.layer) & layerMask) != 0 && box.gameObject.layer != IgnoreRaycastLayer && box.Raycast(ray, out hit, maxDistance))
					hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, -1); }
	}
}
