/*
 * Handles a received client config by running the global config update and then the economy
 * update, and checks whether an economy name matches the running platform.
 */
using UnityEngine;

public class GlobalConfigUpdater : MonoBehaviour {	
	public static void UpdateEconomy()
	{
	}
	
	public static void UpdateGlobalConfig()
	{
	}
	
	public static bool CheckIfConfigIsForCurrentPlatform(string economy)
	{
		// Matching ignores case, so "IOS" on iPhone_HD returns true. Any other platform or name
		// returns false.
		if(PlatformConfig.CurrentPlatform == Platform.Android && economy.ToLower() == "android")
		{
			return true;
		}
		
		if((PlatformConfig.CurrentPlatform == Platform.iPhone_HD || PlatformConfig.CurrentPlatform == Platform.iPhone_LD) && economy.ToLower() == "ios")
		{
			return true;
		}
		
		return false;
	}	
	
	public static void OnClientConfigReceived(bool cached)
	{	
		Debug.Log("Updating GlobalConfig");
		
		UpdateGlobalConfig();
		UpdateEconomy();
		
	}
}
