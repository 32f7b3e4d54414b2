/*
 * Holds a public flag, mRaycasting, which defaults to true.
 */
using UnityEngine;

public class Raycaster : MonoBehaviour
{
	public bool mRaycasting = true;
}
