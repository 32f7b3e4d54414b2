/*
 * Holds an inspector array of Platform entries and has no behaviour itself.
 */
using UnityEngine;

public class PruneAssets : MonoBehaviour {

	public Platform[] platforms;

}
