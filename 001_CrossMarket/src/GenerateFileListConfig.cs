/*
 * Holds serializable folder-plus-TextAsset pairs: an array of available tiles and one world map.
 */
using UnityEngine;

public class GenerateFileListConfig : MonoBehaviour {

	public Pair[] availableTiles;
	public Pair worldMap;
	
	[System.Serializable]
	public class Pair
	{
		public Object Folder;
		public TextAsset Config;
	}
}
