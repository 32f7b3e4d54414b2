/*
 * Keeps every camera from drawing the two CrossMarket layers, at start and after each frame's
 * updates. It also builds the unit quad that cross-market objects use as their mesh.
 */
using UnityEngine;

public class CrossMarketRenderingHelper : MonoBehaviour
{
    void Start() {
        DisableCrossMarketRenderingOnOtherCameras();
    }

    void LateUpdate() {
        DisableCrossMarketRenderingOnOtherCameras();
    }

    public static int Layer { get { return LayerMask.NameToLayer("CrossMarket"); } }
    public static int LayerDisabled { get { return LayerMask.NameToLayer("CrossMarket_Disabled"); } }

    public static void DisableCrossMarketRenderingOnOtherCameras(Camera camera = null) {
        // Clears both layer bits; for example, layers 8 and 9 give a mask with every bit set
        // except those two.
        int newMask = ~((1 << Layer) | (1 << LayerDisabled));
        foreach (Camera c in Camera.allCameras) {
            // The camera passed in keeps its mask unchanged; it is not turned on.
            if (camera != c) {
                c.cullingMask = c.cullingMask & newMask;
            }
        }
    }

    public static Mesh CreatePlaneMesh() {
        Mesh mesh = new Mesh();

        Vector3[] vertices = new Vector3[] {
            new Vector3(0.5f, 0.5f, 0),
            new Vector3(0.5f, -0.5f, 0),
            new Vector3(-0.5f, 0.5f, 0),
            new Vector3(-0.5f, -0.5f, 0)
        };

        // U grows toward negative x and v toward negative y, which flips the texture on both axes;
        // the negative scales set in the Create methods flip it back.
        Vector2[] uv = new Vector2[] {
            new Vector2(0, 0), 
            new Vector2(0, 1), 
            new Vector2(1, 0),
            new Vector2(1, 1)
        };

       int[] triangles = new int[] {
            0, 1, 2,
            2, 1, 3
        };

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;

        return mesh;
    }    
}
