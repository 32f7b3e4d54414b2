/*
 * Holds an inspector-assigned array of GameObjects named buildTargets and has no behaviour itself.
 */
using UnityEngine;

public class BuildCombo : MonoBehaviour
{
	public GameObject[] buildTargets;
}
