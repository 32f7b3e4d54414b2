/*
 * Holds serializable From/To pairs, each an asset reference and a target path string, as data.
 */
using UnityEngine;

public class CopyFiles : MonoBehaviour
{
	public CopyFile[] files;
	
	[System.Serializable]
	public class CopyFile
	{
		public Object From;
		public string To;
	}
}
