/*
 * Rebroadcasts a child's selection to all children; the flag stops the broadcast, which also
 * reaches this object, from re-entering.
 */
using UnityEngine;

public class RadioButtonGroup : MonoBehaviour
{
	private bool isBroadcasting;

	private void RadioButtonIsSelected(object obj)
	{
		if (!isBroadcasting)
		{
			isBroadcasting = true;
			BroadcastMessage("RadioButtonIsSelected", obj, SendMessageOptions.DontRequireReceiver);
			isBroadcasting = false;
		}
	}
}
