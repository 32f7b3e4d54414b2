/*
 * Holds a destination archive path and serializable asset-to-path pairs, as data only.
 */
using UnityEngine;

public class CreateArchive : MonoBehaviour
{
	public string destinationArchive;
	public FromTo[] files;
	
	[System.Serializable]
	public class FromTo
	{
		public Object From;
		public string To;
	}	
}
