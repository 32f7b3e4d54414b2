/*
 * Except on PC/Mac, creates the "BackgroundSplashScreenLORVOZA" prefab when the object wakes.
 */
using UnityEngine;

public class BackgroundSplashScreenBFGiOSLoader : MonoBehaviour
{
	void Awake()
	{
		if (!PlatformConfig.IsPCMac)
		{
			var go = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BackgroundSplashScreenLORVOZA")) as GameObject;
			go.name = "BackgroundSplashScreenLORVOZA";
		}
	}
}
