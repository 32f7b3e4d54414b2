/*
 * Holds the game's pause state as a lazily created singleton that a level load discards. Pausing
 * stops every AudioPause component, optionally the background music, and game time. It can also
 * show the pause menu prefab and freeze tutorial animations. Resuming undoes these steps and sets
 * time back to the configured scale, not to 1.
 */
using UnityEngine;

public class PauseManager
{
	//----------------------------------------------------//
	//                 Public methods                     //
	//----------------------------------------------------//

	#region Singleton
	static PauseManager mInstance = null;
	
	public static PauseManager Instance()
	{
		if (mInstance == null)
		{
			mInstance = new PauseManager();
		}
		
		return mInstance;
	}
	
	/// <summary>
	/// After this clears the instance, the next Instance() call builds a new manager with no pause
	/// flag and no menu reference.
	/// </summary>
	public static void OnLevelWasLoaded(int level)
	{
		mInstance = null;
	}
	
	#endregion
	
	public void ActivatePause()
	{
		ActivatePause(true);
	}

	public void ActivatePause( bool showDialog )
	{
		ActivatePause(showDialog, true);
	}

	public void ActivatePause( bool showDialog, bool pauseBGM )
	{
		// No pausing in the level editor or while a modal screen is up; in that case nothing
		// changes, including the time scale.
		if ( ConfigSwitcher.IsLevelEditor || ModalScreen.IsScreenVisible )
			return;

		// Pause all the pausable objects
		AudioPause[] pausableAudio = (AudioPause[]) GameObject.FindObjectsOfType(typeof(AudioPause));
		foreach( AudioPause audioPause in pausableAudio )
		{
			audioPause.OnMenuPause(true);
		}

		if (pauseBGM)
			AudioManager.PauseBGM();

		mIsPauseActivated = true;
		Time.timeScale = 0.0f;

		if ( showDialog )
		{
			InGameMetrics.Instance().EventOnGamePause();

		    mPauseGUIGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/PauseMenuGUI")) as GameObject;
			// The instance is named "PauseManager" because IsPauseMenuContains identifies menu
			// children by that parent name.
			mPauseGUIGameObject.name = "PauseManager";
			TutorialAnimation[] tutorialArray = ((TutorialAnimation[]) GameObject.FindObjectsOfType(typeof(TutorialAnimation)));
		
			foreach(TutorialAnimation animObject in tutorialArray)
			{
				(animObject as TutorialAnimation).DoPause(true);
			}
		}

	}

	public void DeactivatePause()
	{
		DeactivatePause(true);
	}

	public void DeactivatePause(bool resumeBGM)
	{
		mIsPauseActivated = false;
		// Time goes back to ConfigSwitcher.TimeScale, so a configured speed other than 1 survives
		// a pause.
		Time.timeScale = ConfigSwitcher.TimeScale;

		// The menu and tutorial animations are handled only when a menu was created, so a pause
		// without a dialog resumes just audio and time.
		if ( mPauseGUIGameObject != null )
		{
			mPauseGUIGameObject.GetComponent<PauseMenuGUI>().FreeButton();
			GameObject.Destroy(mPauseGUIGameObject);

			TutorialAnimation[] tutorialArray = ((TutorialAnimation[]) GameObject.FindObjectsOfType(typeof(TutorialAnimation)));
		
			foreach(TutorialAnimation animObject in tutorialArray)
			{
				(animObject as TutorialAnimation).DoPause(false);
			}
		}

		 // Pause all the pausable objects
		AudioPause[] pausableAudio = (AudioPause[]) GameObject.FindObjectsOfType(typeof(AudioPause));
		foreach( AudioPause audioPause in pausableAudio )
		{
			audioPause.OnMenuPause(false);
		}

		if (resumeBGM)
			AudioManager.ResumeBGM();
	}

	public bool IsPauseActivated()
	{
		return mIsPauseActivated;
	}

	public static bool IsPauseMenuContains(GameObject go)
	{
		// Checks only the direct parent, so deeper descendants of the menu return false.
		if (go.transform.parent != null && go.transform.parent.name == "PauseManager")
			return true;
		return false;
	}

	//----------------------------------------------------//
	//                Private member                      //
	//----------------------------------------------------//
	
	bool mIsPauseActivated;
	GameObject mPauseGUIGameObject;
}
