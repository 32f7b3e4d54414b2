/*
 * Base component for cross-market planes. It turns a ray from a press, release or drag into a hit
 * test against its own collider and passes the result to overridable handlers. Create builds each
 * such object as a unit plane on the disabled layer.
 */
using UnityEngine;
using System;


public class CrossMarketObject : MonoBehaviour
{
    private void SetLayer(int layer) {
        gameObject.layer = layer;
    }

    private void Down(Ray ray) {
        Collide(ray, OnDown);
    }

    private void Release(Ray ray) { 
        Collide(ray, OnRelease); 
    }

    private void Drag(Ray ray) { 
        Collide(ray, OnDrag); 
    }

    protected virtual void OnRelease(bool onSelf) { }
    protected virtual void OnDown(bool onSelf) { }
    protected virtual void OnDrag(bool onSelf) { }

    protected void Collide(Ray ray, Action<bool> action) {
        if (collider != null) {
            // A disabled renderer hides the object from input, while an object with no renderer
            // counts as visible, so invisible buttons still react.
            if (renderer == null || (renderer != null && renderer.enabled)) {
                bool onSelf = IsCollide(ray);
                action.Invoke(onSelf);
            }
        }
    }

    public bool IsCollide(Ray ray) {
        if (collider != null) {
            if (renderer == null || (renderer != null && renderer.enabled)) {
                RaycastHit hit;
                // Hits at any distance along the ray count.
                return collider.Raycast(ray, out hit, float.MaxValue);
            }
        }
        return false;
    }

    /// <summary>
    /// Starts from a cube primitive so the collider and renderer come with it, swaps in the plane
    /// mesh and leaves the cube's collider in place.
    /// </summary>
    protected static T Create<T>() where T : CrossMarketObject
    {
        GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Cube);
        T obj = plane.AddComponent<T>();

        MeshFilter filter = plane.GetComponent<MeshFilter>();
        Mesh mesh = CrossMarketRenderingHelper.CreatePlaneMesh();
        filter.mesh = mesh;

        plane.layer = CrossMarketRenderingHelper.LayerDisabled;
        return obj;
    }
}
