/*
 * Holds a version TextAsset plus Major and Minor strings, as data with no behaviour.
 */
using UnityEngine;

public class Version : MonoBehaviour
{
	public TextAsset versionFile;
	public string Major;
	public string Minor;
}
