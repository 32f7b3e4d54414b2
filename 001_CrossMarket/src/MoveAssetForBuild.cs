/*
 * Holds serializable pairs of From and To path strings, as data with no behaviour.
 */
using UnityEngine;

public class MoveAssetForBuild : MonoBehaviour
{
	public AssetAndDestination[] assets;
	
	[System.Serializable]
	public class AssetAndDestination
	{
		public string From;
		public string To;
	}
}
