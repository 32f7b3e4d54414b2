/*
 * Creates a new GameObject named after the class, with a PurchaseWatcher attached.
 */
using UnityEngine;

public class PurchaseWatcher : MonoBehaviour
{
	#region Singleton

	public static void Instantiate()
	{
		new GameObject(typeof(PurchaseWatcher).ToString(), typeof(PurchaseWatcher));
	}

	#endregion
}
