/*
 * Carries loading-screen settings across a scene load and chooses the tip or fact shown while
 * loading. On Awake it marks itself to survive the load and takes the level number from
 * LoadLevelHelper unless a CinematicParamObject exists. It then filters the LoadingInfos config by
 * that level to fill LoadingText.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

public class LoadingScreenParams : MonoBehaviour 
{
	public string LoadingText = string.Empty;
	public IList<LoadingScreenWaitableObject> WaitableObjectsList = new List<LoadingScreenWaitableObject>();
	public string NextLevel;
	public bool isLevelLoader = true;
	public bool loadDefaultTexture = true;

	private CinematicParamsObject CineParam = null;
	
	private void Awake()
	{
		// Survives the scene change so LoadingScreen.Start can find it, copy its fields and
		// destroy it.
		DontDestroyOnLoad(gameObject);
		// Level stays 0 for cinematics; the value has no effect there, since LoadTipsInfos clears
		// LoadingText for them.
		int level = 0;
		GameObject cineParamObject = GameObject.Find("CinematicParamObject");
		if (cineParamObject != null)
		{
			CineParam = cineParamObject.GetComponent<CinematicParamsObject>();
		}
		else
		{
			level = LoadLevelHelper.ParamObject.mLevelToLoad;
		}
		
		LoadTipsInfos(level);
	}

	private void LoadTipsInfos(int currentLevel)
	{
		List<string> tips = new List<string>();
		List<string> facts = new List<string>();
		
		TextAsset f = AssetLoader.Load<TextAsset>("Configs/LoadingInfos");
		
		StringReader textStream = new StringReader(f.text);
		string line;
		while ((line = textStream.ReadLine()) != null)
		{
			line = line.Trim();
			if(string.IsNullOrEmpty(line)) continue;
			// Each line is 'Tip|min|max|id' or 'Fact|min|max|id'; for example 'Tip|2|5|X' applies
			// to levels 2 through 5 inclusive. Any other field count, including an id that
			// contains '|', is logged and skipped.
			string[] tab = line.Split('|');
			if(tab.Length == 4)
			{
				// int.Parse throws on a non-numeric bound, and nothing here catches it, so Awake
				// stops.
				if(currentLevel >= int.Parse(tab[1],(IFormatProvider)CultureInfo.InvariantCulture) && currentLevel <= int.Parse(tab[2],(IFormatProvider)CultureInfo.InvariantCulture))
				{
					switch (tab[0]) {
					case "Tip":
						tips.Add(tab[3]);
						break;
					case "Fact":
						facts.Add(tab[3]);
						break;
					default:
						break;
					}
				}
				
			}
			else 
			{
				Debug.LogError("Unknown loading info : " + line);
				continue;
			}
		}
		
		LoadingText = string.Empty;

        bool isCinematic = (CineParam != null);
		
        if(isCinematic)
        {
            LoadingText = string.Empty;
            return;
        }
		
		bool factFirst = false;
		
		if (facts.Count == 0 && tips.Count == 0)
		{
			Debug.LogError("No tips or facts were in range for level: "+ currentLevel);
			LoadingText = string.Empty;
			return;
		}
		
		// With both lists filled, Range(1, 101) yields 1 to 100, so 70 of 100 rolls pick a tip and
		// 30 pick a fact. With one list empty, the other list is used.
		if (facts.Count > 0 && tips.Count > 0)
			factFirst = UnityEngine.Random.Range(1, 101) > 30;
		else if (facts.Count == 0)
			factFirst = true;
		else
			factFirst = false;
		
		if (factFirst)
			LoadingText = "TIP|" + tips[UnityEngine.Random.Range(0, tips.Count)];
		else
			LoadingText = "FACT|" + facts[UnityEngine.Random.Range(0, facts.Count)];

	}
}
