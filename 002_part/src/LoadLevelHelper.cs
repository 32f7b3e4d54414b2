/*
 * Static entry points for the scene changes shown here. Most first call ResetManagers, which
 * notifies each game manager with level -1, and then go through DoLoadLevel. DoLoadLevel runs a
 * coroutine on the ParamsObject component that waits for the end of the frame, clears SpriteSet,
 * records LoadedLevelName and loads the scene. LoadLevel with waitable objects instead creates a
 * LoadingScreenParams object that describes the real target, then loads the LoadingScreen scene.
 * The ParamObject getter finds or creates that shared object, so callers need not set it up first.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class LoadLevelHelper
{
	// Static property
	public static string LoadedLevelName { get; private set; }
	
	// Static functions
	public static void LoadLevel(int level)
	{
		// The level number travels on the shared ParamsObject; the scene actually loaded is
		// LevelLoader.
		ParamObject.mLevelToLoad = level;
		LoadLevel("LevelLoader");
	}
	
	public static void LoadLevel(string levelName)
	{
		ResetManagers();
		DoLoadLevel(levelName);
	}
	
	public static void LoadLevelAndClearEverything(string levelName)
	{
		ResetManagers();
		ParamObject.StartCoroutine(ClearEverythingAndLoadLevel(levelName));
	}
	
	/// <summary>
	/// Works like CleanAndLoadLevel but also empties the asset cache, resets SpriteSet and destroys
	/// the GameObject of each SpriteManager found; it leaves LoadedLevelName unchanged.
	/// </summary>
	private static System.Collections.IEnumerator ClearEverythingAndLoadLevel(string level)
	{     
		yield return new WaitForEndOfFrame();
		
		SpriteSet.Clear();
		AssetLoader.ClearCache();
		SpriteSet.ResetSpriteSet();
		foreach(SpriteManager sm in UnityEngine.Object.FindObjectsOfType(typeof(SpriteManager)))
		{
			UnityEngine.Object.Destroy(sm.gameObject);
		}
		
		Application.LoadLevel(level);
	}
	
	public static void LoadLevel(string levelName, IList<LoadingScreenWaitableObject> waitableObjects, bool loadDefaultTextures)
	{
		ResetManagers();
		
		LoadingScreenParams _loadingData = CreateLoadingScreenParam();
		AudioManager.FadeOutBGM(0.25f);
		_loadingData.NextLevel = levelName;
		_loadingData.WaitableObjectsList = waitableObjects;
		// True only for the exact name "LevelLoader".
		_loadingData.isLevelLoader = levelName == "LevelLoader";
		_loadingData.loadDefaultTexture = loadDefaultTextures;
		DoLoadLevel("LoadingScreen");
	}
	
	private static void ResetManagers()
	{
		RouteEngine.OnLevelWasLoaded(-1);
		CharacterManager.OnLevelWasLoaded(-1);
		ObjectiveManager.OnLevelWasLoaded(-1);
		BuildingManager.OnLevelWasLoaded(-1);
		ZManager.OnLevelWasLoaded(-1);
		SpriteSet.OnLevelWasLoaded(-1);
		RayCasterManager.OnLevelWasLoaded(-1);
		AudioManager.OnLevelWasLoaded(-1);
	}
	
	public static ParamsObject ParamObject
	{
		get
		{
			// GameObject.Find sees only active objects. When none is named ParamObject, a new one
			// with a ParamsObject component is made, so repeated access returns the same component
			// while that object exists.
			GameObject go = GameObject.Find("ParamObject");
			if(go == null)
			{
				go = new GameObject("ParamObject");
				go.AddComponent<ParamsObject>();
			}
			return go.GetComponent<ParamsObject>();
		}
	}
	
	public static LoadingScreenParams CreateLoadingScreenParam()
	{
		// Creates a new object on every call.
		GameObject go = new GameObject("LoadingScreenParams");
		return go.AddComponent<LoadingScreenParams>();
	}
	
	public static void LoadWorldMap()
	{
		ResetManagers();
		Resources.UnloadUnusedAssets();
		DoLoadLevel("EpisodeInit");
	}
	
	public static void LoadMarket(int level)
	{
		// The market opens only with at least 3 bundles. Otherwise bundle loading starts and an
		// alert is shown: the network-unavailable text when there is no network, the server-down
		// text when there is.
		if (Market.BundleCollection.Count >= 3)
		{ 
			Market.ComeFromLevel = level;
			ResetManagers();
			Resources.UnloadUnusedAssets();  
			DoLoadLevel("market");
		}
		else
		{
			Market.LoadBundles();
			if (!NetworkUtils.isNetworkAvailable())
			{
				EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_TITLE").str,
				                                                   LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BODY").str,
				                                                   LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BUTTON").str
				                                                   );
			}
			else
			{
				EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("SERVER_DOWN_TITLE").str,
				                                                   LocalizationManager.GetLocalizedText("SERVER_DOWN_MESSAGE").str,
				                                                   LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BUTTON").str
				                                                   );
			}
		}
	}
	
	public static void LoadMarket()
	{
		LoadMarket(0);
	}
	
	public static void LoadNonEpisodeLevel(string levelName)
	{
		ResetManagers();
		DoLoadLevel(levelName);
	}
	
	public static void PlayCinematic(int cinematic)
	{
		CinematicParamsObject p = CinematicParamsObject.GetOrCreate();
		p.cinematicIndex = cinematic;
		p.AttachToName = "Camera_globale";
		// For cinematic 3 the subtitle asset path is "Cinematics/Subtitles/3".
		p.SubtitleAsset = "Cinematics/Subtitles/" + cinematic;
		
		IList<LoadingScreenWaitableObject> l = new List<LoadingScreenWaitableObject>();
		p.onAnimationFinished = new CinematicLoader.LoadWorldMap();
		// Goes through the loading screen with an empty waitable list and without default
		// textures.
		LoadLevel("Cinematique", l, false);
	}
	
	private static void DoLoadLevel(string level)
	{
		ParamObject.StartCoroutine(CleanAndLoadLevel(level));
	}

	private static System.Collections.IEnumerator CleanAndLoadLevel(string level)
	{     
		// Waiting for the end of the frame lets the current frame finish before SpriteSet is
		// cleared and the scene changes.
		yield return new WaitForEndOfFrame();
		SpriteSet.Clear();
		LoadedLevelName = level;

		Application.LoadLevel(level);
	}
}
