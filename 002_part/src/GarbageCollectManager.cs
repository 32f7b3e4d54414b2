/*
 * Polls the OS memory notification level every frame and logs it only when it differs from the
 * level seen on the previous frame.
 */
using UnityEngine;

public class GarbageCollectManager : MonoBehaviour 
{			
	private MemoryBinding.OSMemoryNotificationLevel lastLevel;
	
	public int frameFreq = 30;
	
	AsyncOperation assetUnload;
	
	// Update is called once per frame
	void Update () 
	{	
		MemoryBinding.OSMemoryNotificationLevel level = MemoryBinding.OSMemoryNotificationCurrentLevel;
		if (lastLevel != level)
		{
		  Debug.Log("MEMORY LEVEL: "+level);
		}
		lastLevel = level;
	}
}
