/*
 * When it is the only object hit, clears the selection in its children: passing itself as the
 * selected object makes each radio button unselect.
 */
using UnityEngine;

public class RadioButtonGroupUnselector : MonoBehaviour
{
	private void Start()
	{
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = base.gameObject.AddComponent<BoxCollider>();
			// Only a collider added here is doubled in x and y; an existing one keeps its size.
			boxCollider.size = new Vector3(boxCollider.size.x * 2f, boxCollider.size.y * 2f, boxCollider.size.z);
		}
	}

	private void OnHitByRayCast(int nbHits)
	{
		if (nbHits == 1)
		{
			BroadcastMessage("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
			SendMessage("OnUnselect", SendMessageOptions.DontRequireReceiver);
		}
	}
}
