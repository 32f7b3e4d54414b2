/*
 * Holds two inspector toggles, TxtToBinary and BinaryToTxt, both false by default, and has no
 * behaviour.
 */
using UnityEngine;

public class BinaryConfig : MonoBehaviour
{
	public bool TxtToBinary;
	public bool BinaryToTxt;
}
