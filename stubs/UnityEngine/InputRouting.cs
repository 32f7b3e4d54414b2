// Stand-in for the Unity engine: sends OnMouseEnter/Over/Exit/Down/Drag/Up to the object under the
// mouse, as Unity does each frame. Cameras are tried from the highest depth down, each only where its
// pixelRect holds the mouse; the nearest BoxCollider hit on the camera's culling mask wins.
using System.Linq;

namespace UnityEngine
{
	internal static class InputRouting
	{
		static GameObject sOver, sPressed;

		internal static void DispatchMouseEvents()
		{
			GameObject hit = null;
			foreach (Camera camera in Camera.allCameras.Reverse())
			{
				if (!camera.pixelRect.Contains(Input.mousePosition))
					continue;
				RaycastHit[] hits = Physics.RaycastAll(camera.ScreenPointToRay(Input.mousePosition), camera.farClipPlane, camera.cullingMask);
				if (hits.Length > 0)
				{
					hit = hits[0].collider.gameObject;
					break;
				}
			}
			if (sOver != hit)
			{
				Send(sOver, "OnMouseExit");
				Send(hit, "OnMouseEnter");
				sOver = hit;
			}
			Send(hit, "OnMouseOver");
			if (Input.GetMouseButtonDown(0))
			{
				sPressed = hit;
				Send(sPressed, "OnMouseDown");
			}
			else if (Input.GetMouseButton(0))
				Send(sPressed, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0))
			{
				Send(sPressed, "OnMouseUp");
				sPressed = null;
			}
		}

		static void Send(GameObject target, string message)
		{
			if (target != null)
				target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
