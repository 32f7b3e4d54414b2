using UnityEngine;

/// <summary>
/// Hands the mouse to the cross-market objects at and below this one: Down, Drag and Release with
/// the main camera's ray, which each object tests against its own collider.
/// </summary>
public class CrossMarketInput : MonoBehaviour
{
    private void Update() {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Input.GetMouseButtonDown(0)) {
            BroadcastMessage("Down", ray, SendMessageOptions.DontRequireReceiver);
        }
        else if (Input.GetMouseButton(0)) {
            BroadcastMessage("Drag", ray, SendMessageOptions.DontRequireReceiver);
        }
        if (Input.GetMouseButtonUp(0)) {
            BroadcastMessage("Release", ray, SendMessageOptions.DontRequireReceiver);
        }
    }
}
