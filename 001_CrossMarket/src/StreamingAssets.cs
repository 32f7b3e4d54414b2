/*
 * Holds serializable From and To path string pairs for streaming assets, as data only.
 */
using UnityEngine;

public class StreamingAssets : MonoBehaviour
{
	public StreamingAssetSourceDestination[] streamAssetSourceDestination;
	
	[System.Serializable]
	public class StreamingAssetSourceDestination
	{
		public string From;
		public string To;
	}
}
