/*
 * On a mouse press, it finds a camera once and reuses it, then raycasts through the cursor. If
 * this object is hit, it sends OnHitByRayCast with the total hit count.
 */
using UnityEngine;

public class MarketBuyButtonScript : MonoBehaviour
{
	private Camera cam;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// The lookup tries AutoAdjustingCamera and then AutoAdjustingCamera_2; one of them
			// must exist, or the GetComponent call fails.
			if (this.cam == null)
			{
				GameObject gameObject = GameObject.Find("AutoAdjustingCamera");
				if (gameObject == null)
				{
					gameObject = GameObject.Find("AutoAdjustingCamera_2");
				}
				this.cam = gameObject.GetComponent<Camera>();
			}
			Ray ray = this.cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray);
			for (int i = 0; i < hits.Length; i++)
			{
				RaycastHit raycastHit = hits[i];
				GameObject hitObject = raycastHit.collider.gameObject;
				if (hitObject == base.gameObject)
				{
					hitObject.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0) && base.gameObject == base.gameObject)
		{
			base.gameObject.SendMessage("OnHitRelease", 0, SendMessageOptions.DontRequireReceiver);
		}
	}
}
