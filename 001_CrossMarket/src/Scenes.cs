/*
 * Holds an inspector-assigned array of Unity Objects named scenes, as data only.
 */
using UnityEngine;

public class Scenes : MonoBehaviour
{
	public Object[] scenes;
}
