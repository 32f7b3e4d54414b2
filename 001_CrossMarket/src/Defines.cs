/*
 * Holds a defines string array that starts as an empty array rather than null.
 */
using UnityEngine;

public class Defines : MonoBehaviour
{
	public string[] defines = new string[0];
}
