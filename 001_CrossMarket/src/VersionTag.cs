/*
 * Holds a tag string and a tag TextAsset and has no behaviour.
 */
using UnityEngine;

public class VersionTag : MonoBehaviour
{
	public string tag;
	public TextAsset tagFile;
}
