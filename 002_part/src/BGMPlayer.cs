/// <summary>
/// A component to add to the DontDestroyOnLoad object
/// because AudioManager might play background music accross different scenes
/// </summary>

using System;
using UnityEngine;

public class BGMPlayer : MonoBehaviour
{
	string SoundName;

	void Start()
	{
		// The level number picks the chapter track; numbers not listed fall to the default,
		// "PRchap1_Instru".
		int soundID = LoadLevelHelper.ParamObject.mLevelToLoad;
		switch (soundID) {
		
		case 1:
		case 2:
		case 3:
		case 8:
		case 9:
		case 10:
		case 40:
		case 41:
		case 42:
			SoundName = "PRchap2_Instru";
			break;
		
		case 4:
		case 5:
		case 6:
		case 36:
		case 37:
		case 38:
			SoundName = "PRchap4_Instru";
			break;

		case 7:
		case 39:
			SoundName = "PRchap4_Voice";
			break;
			
		case 11:
		case 43:
			SoundName = "PRchap2_Voice";
			break;
			
		case 12:
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 20:
		case 21:
			SoundName = "PRchap1_Instru";
			break;
			
		case 19:
			SoundName="PRchap1_Voice";
			break;
		case 22:
			SoundName="PR_EndCred";
			break;
		
		case 23:
		case 24:
		case 25:
		case 26:
		case 27:
		case 28:
		case 29:
		case 30:
		case 31:
		case 32:
		case 33:
		case 34:
		case 35:
			SoundName = "PRchap3_Voice";
			break;
		
		case 51:
			SoundName = "PR_EndCred";
			break;
		case 52:
		case 58:
		case 59:
			SoundName = "PRchap1_Instru";
			break;
			
		case 53:
		case 54:
		case 60:
		case 64:
			SoundName = "PRchap2_Instru";
			break;

		case 55:
		case 56:
		case 57:
			SoundName = "PRchap3_Voice";
			break;
				
		case 61:
		case 62:
		case 63:
			SoundName = "PRchap4_Instru";
			break;
		case 65:
			SoundName="PRchap2_Voice";
			break;

			
		default : 
			SoundName = "PRchap1_Instru";
			break;

		}

		if(!String.IsNullOrEmpty(SoundName))
		{
			// PlayBGM starts the track at music volume, then FadeInBGM drops it to 0 and fades up
			// over one second. When the track is already current, PlayBGM returns early but the
			// fade still restarts it from silence.
			AudioManager.PlayBGM(SoundName);
			AudioManager.FadeInBGM(AudioManager.MusicVolume, 1f);
		}
		else
			AudioManager.StopBGM();
		
	}
	
	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnDisable()
	{
		// Disabling fades the track out over half a second and removes it from jukebox, so the
		// next PlayBGM builds a fresh object.
		AudioManager.FadeOutAndDestroyBGM(0.5f);
	}
}
