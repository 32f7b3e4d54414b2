// Stand-in for the Unity engine: renderers. Nothing is drawn; state is kept. renderer.material hands
// out the renderer's own copy of the shared material (made on first use), as in Unity.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public bool castShadows = true, receiveShadows = true;

		public Material material
		{
			get
			{
				// With no material set, Unity hands out an instance of its default material.
				if (sharedMaterial == null)
					sharedMaterial = new Material { name = "Default-Material (Instance)", mOwner = this };
				if (sharedMaterial.mOwner != this)
				{
					sharedMaterial = new Material(sharedMaterial) { mOwner = this };
					sharedMaterial.name += " (Instance)";
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		// World box: a TextMesh's text block, else the mesh vertices, else a point at the position.
		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				if (text != null)
					return text.WorldBounds();
				MeshFilter filter = GetComponent<MeshFilter>();
				Vector3[] vertices = filter != null && filter.sharedMesh != null ? filter.sharedMesh.vertices : new Vector3[0];
				Bounds b = new Bounds(vertices.Length > 0 ? transform.TransformPoint(vertices[0]) : transform.position, Vector3.zero);
				foreach (Vector3 v in vertices)
					b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class ParticleRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[2];

		public void SetVertexCount(int count) { System.Array.Resize(ref mPositions, count); }

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= mPositions.Length)
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
			else
				mPositions[index] = position;
		}
	}
}
