// Stand-in for the Unity engine: Mesh (geometry kept, bounds from the vertices) and MeshFilter.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;

		public void RecalculateBounds()
		{
			bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices)
				bounds.Encapsulate(v);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Unity hands out an empty mesh when the filter has none.
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}
}
