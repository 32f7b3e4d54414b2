/*
 * Runs the loading scene. It takes its settings from a LoadingScreenParams object, shows a tip, an
 * hourglass and loading labels, and averages several percentage fields into one progress value. A
 * small state machine drives the flow: TipsLoadingState waits on a LoadingTimer object and, once
 * that timer reports done, starts the synchronous additive load of the next level and clears the
 * state. After the load, a coroutine waits one frame and removes the loading objects. With no
 * cinematic object present it then pauses the game and adds a LevelStarter; otherwise it removes
 * the loading background. Finally it destroys this loading screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// A loading phase. Each frame LoadingScreen.Update calls UpdateProgress and then Update on the
	/// current state, and ChangeState calls LeaveState on the old state before EnterState on the
	/// new one.
	/// </summary>
	public interface ILoadingState
	{
		void Update(LoadingScreen ls);
		void EnterState(LoadingScreen ls);
		void LeaveState(LoadingScreen ls);
		void UpdateProgress(LoadingScreen ls);
	}
	
	/// <summary>
	/// Waits on the object named LoadingTimer, copies its progress into mTipsPercent, and hands
	/// over to the final level load when the timer is done.
	/// </summary>
	public class TipsLoadingState : ILoadingState
	{
		private LoadingScreenWaitableObject mLoadingTimer;
		public void Update(LoadingScreen ls)
		{
			// Nothing happens until the timer reports done. At that point the load starts before
			// ChangeState(null) runs, whose LeaveState destroys the timer, so later frames run no
			// state at all.
			if( mLoadingTimer != null && mLoadingTimer.IsDoneLoading() )
			{
				ls.startFinalLevelLoading();
				ls.ChangeState(null);
			}
		}
		
		public void EnterState(LoadingScreen ls)
		{
			mLoadingTimer = GameObject.Find("LoadingTimer").GetComponent<LoadingScreenWaitableObject>() as LoadingScreenWaitableObject;
		}
		
		public void LeaveState(LoadingScreen ls)
		{	
			// Pins the tips share at 100, because UpdateProgress no longer runs once the state is
			// cleared and would otherwise leave the timer's last value in place.
			ls.mTipsPercent = 100.0f;
			// The timer is dereferenced without a check; this is reached from Update just after
			// mLoadingTimer passed its null check.
			GameObject.Destroy(mLoadingTimer.gameObject);
		}
		
		public void UpdateProgress(LoadingScreen ls)
		{
			if( mLoadingTimer != null )
			{
				ls.mTipsPercent = mLoadingTimer.GetProgress();
			}
		}
	}
	
	
	/// <summary>
	/// Current phase, or null once loading has been handed to the level load; Update skips all
	/// state calls while this is null.
	/// </summary>
	public ILoadingState mCurrentLoadingState = null; 
	public IList<LoadingScreenWaitableObject> mWaitableObjects = new List<LoadingScreenWaitableObject>();
	public bool mIsLevelLoader = true;
	
	public float GetProgress()
	{
		return mProgress;
	}
	
	
	public static Vector3 LoadingTextPosition
	{
		get 
		{ 
			return new Vector3(305, -525, -800); }
	}
	
	public string mNextLevel;
	private float mProgress = 0.0f;
	private Sprite mActivityIndicator;
	
	/// <summary>
	/// Each share is meant as a 0 to 100 percentage, and Update weighs all five equally, so one
	/// finished share adds 20 to mProgress.
	/// </summary>
	public float mAssetBundlePercent        = 0.0f;
	public float mDefaultTexturesPercent    = 0.0f;
	public float mSpecificTexturesPercent   = 0.0f;
	public float mTipsPercent               = 0.0f;
	public float mFinalLevelLoading         = 0.0f;
	
	public bool mLoadDefaultTextures = true;
	
	private AsyncOperation mFinalLoading = null;
	


	/// <summary>
	/// The background is given a fixed name so that OnLevelWasLoadedLaterSync can find and destroy
	/// it in the cinematic case.
	/// </summary>
	private void Awake()
	{	
		GameObject backgroundLoadingScreen = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/BackgroundLoadingScreen"));
		backgroundLoadingScreen.name = "BackgroundLoadingScreen";
	}
	
	
	private void Start()
	{
		// The parameters object must exist under exactly this name. Its fields are copied and the
		// object is then destroyed, so it is used up once per loading screen.
		LoadingScreenParams loadingScreenParams = GameObject.Find("LoadingScreenParams").GetComponent<LoadingScreenParams>() as LoadingScreenParams;
		
		mIsLevelLoader = loadingScreenParams.isLevelLoader;
		mWaitableObjects = loadingScreenParams.WaitableObjectsList;
		mNextLevel = loadingScreenParams.NextLevel;
		mLoadDefaultTextures = loadingScreenParams.loadDefaultTexture;
		
		mProgress = 0.0f;
		
		GameObject.Destroy(loadingScreenParams.gameObject);
		
		// Entering the tips state looks up LoadingTimer immediately, so that object must already
		// exist when Start runs.
		ChangeState(new TipsLoadingState());
		EtceteraWrapper.hideActivityView();
		
		// LoadingText is still readable here because Unity's Destroy takes effect at the end of
		// the frame, not at the call.
		DisplayTips(loadingScreenParams.LoadingText);
	}
	
	private void Update()
	{
		if( mActivityIndicator != null )
		{
			mActivityIndicator.Transform();
		}
		
		if (mCurrentLoadingState != null)
		{
			// Progress is read before Update, so the tips share reflects the timer in the same
			// frame it may finish.
			mCurrentLoadingState.UpdateProgress(this);
			mCurrentLoadingState.Update(this);
		}
		if (mFinalLoading != null)
		{
			mFinalLevelLoading = mFinalLoading.progress * 100;
		}
		
		// Equal-weight mean of the five shares; with tips at 100 and the rest at 0 this gives 100
		// / 5 = 20.
		mProgress = (mSpecificTexturesPercent + mAssetBundlePercent + mDefaultTexturesPercent + mFinalLevelLoading + mTipsPercent)/5;
	}
	
	/// <summary>
	/// Builds the loading-scene texts: an optional tip, the hourglass indicator, the LOADING label
	/// and a hidden continue prompt.
	/// </summary>
	void DisplayTips(string text)
	{
		
		// LoadingText has the form 'TIP|id' or 'FACT|id'. The part after the bar is used as a
		// locale ID, and an empty string shows no tip.
		if (text.Length >0) {
			string[] temp = text.Split( '|' );
			
			Vector2 position = new Vector2(270, -275);
			
			GameObject tipText = LocalizationManager.CreateTextMeshFromLocale(temp[1], "TextLithosBlack");
			tipText.gameObject.renderer.material.color = new Color(0f, 0f, 0f, 1f);
			
			
			
			tipText.name = "TIP_TEXT";

			tipText.transform.position = new Vector3(position.x, position.y - 30, -800);
			
			tipText.transform.localScale = 1.2f * tipText.transform.localScale;
			tipText.layer = 11;
			
			
			TextMesh mesh = tipText.GetComponent<TextMesh>();
			
			StringUtils.WrapText(mesh, 485f);
		
		}
		
		
		
		
		//Activity Indicator
		mActivityIndicator = SpriteSet.InstanciateSprite("icon_hourglass_loading");
		mActivityIndicator.GetGameObject().name = "ActivityIndicator";
		mActivityIndicator.GetGameObject().AddComponent<LoadingRotator>();
		mActivityIndicator.SetPosition(new Vector2(270, 510));
		mActivityIndicator.SetZ(-775.0f);
		
		
		string localeID = "LOADING_CONTINUE";
		
		GameObject loadingText = LocalizationManager.CreateTextMeshFromLocale("LOADING", "TextLithosBlack");
		loadingText.gameObject.renderer.material.color = GUIConstant.RED_CONTINUE;
		loadingText.name = "LOADING";
		loadingText.transform.position = LoadingTextPosition;
		loadingText.layer = 11;
		
		GameObject tipClick = LocalizationManager.CreateTextMeshFromLocale(localeID, "TextLithosBlack");
		tipClick.gameObject.renderer.material.color = GUIConstant.RED_CONTINUE;
		tipClick.name = "TIP_CLICK";
		// The continue prompt is created with its renderer disabled, and nothing in this class
		// enables it.
		tipClick.gameObject.renderer.enabled = false;
		tipClick.transform.position = new Vector3(270, -525, -800);
		tipClick.layer = 11;
	}
	
	/// <summary>
	/// Calls LeaveState on the old state before EnterState on the new one. Passing null ends the
	/// state machine, and a null old state is skipped.
	/// </summary>
	public void ChangeState(ILoadingState newState)
	{
		if (mCurrentLoadingState != null)
		{
			mCurrentLoadingState.LeaveState(this);
		}
		
		mCurrentLoadingState = newState;
		
		if (mCurrentLoadingState != null)
		{
			mCurrentLoadingState.EnterState(this);
		}	
	}
	
	private IEnumerator loadLevel()
    {
		RouteEngine.OnLevelWasLoaded(-1);
		CharacterManager.OnLevelWasLoaded(-1);
		ObjectiveManager.OnLevelWasLoaded(-1);
		ZManager.OnLevelWasLoaded(-1);
		RayCasterManager.OnLevelWasLoaded(-1);
		AudioManager.OnLevelWasLoaded(-1);
		BuildingManager.OnLevelWasLoaded(-1);
		SpriteSet.OnLevelWasLoaded(-1);

		mFinalLoading = Application.LoadLevelAdditiveAsync(mNextLevel);
		yield return mFinalLoading;
		
		//we can just destroy the progress tracker -- if we want to bif this up later
		//  we should add a OnLevelWasLoaded event to this object, let it hang around
		//  through the additive loading, and then destroy it
		UnityEngine.Object.Destroy(GameObject.Find("ProgressTracker"));
		
		UnityEngine.Object.Destroy(GameObject.Find("Loading-AutoAdjustingCamera"));
		
		//let objects for the new level do their OnLevelWasLoaded by deferring one frame
		yield return new WaitForSeconds(0);
		
		ParamsObject po = LoadLevelHelper.ParamObject;
		ScenarioManager.OnLevelWasLoaded(po.mLevelToLoad);
		ScenarioManager.ActivateScenario();
		EtceteraWrapper.hideActivityView();
		UnityEngine.Object.Destroy(gameObject);
    }

	IEnumerator OnLevelWasLoadedLater()
	{		
		yield return new WaitForSeconds(0);
		if (mIsLevelLoader)
		{
			ParamsObject po = LoadLevelHelper.ParamObject;
			ScenarioManager.OnLevelWasLoaded(po.mLevelToLoad);
			ScenarioManager.ActivateScenario();
		}
		EtceteraWrapper.hideActivityView();
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// Cleanup after the synchronous load, deferred by one frame. It ends by destroying this
	/// loading screen, which also stops its coroutines.
	/// </summary>
	IEnumerator OnLevelWasLoadedLaterSync()
	{		
		yield return new WaitForSeconds(0);
		//we can just destroy the progress tracker -- if we want to bif this up later
		//  we should add a OnLevelWasLoaded event to this object, let it hang around
		//  through the additive loading, and then destroy it
		UnityEngine.Object.Destroy(GameObject.Find("ProgressTracker"));
		
		UnityEngine.Object.Destroy(GameObject.Find("Loading-AutoAdjustingCamera"));
		
		// Without a cinematic parameter object the level starts paused: time scale is set to 0,
		// pause is activated and a new LevelStarter object is created. With one, only the loading
		// tween and background are removed.
		if (GameObject.Find("CinematicParamObject") == null)
		{
			Camera cam = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();
			cam.cullingMask = 6144;
		
			Time.timeScale = 0;
			PauseManager.Instance().ActivatePause(false);
		
			new GameObject( "LevelStarter" ).AddComponent<LevelStarter>();
		}
		else
		{		
			UnityEngine.Object.Destroy(GameObject.Find("Loading-Tween"));
			UnityEngine.Object.Destroy(GameObject.Find("BackgroundLoadingScreen"));
		}
		
		EtceteraWrapper.hideActivityView();
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// Performs the level change within one frame: managers are reset with -1, the next level is
	/// loaded additively, and the scenario is set up from LoadLevelHelper.ParamObject. Removal of
	/// the loading objects is left to OnLevelWasLoadedLaterSync.
	/// </summary>
	void loadLevelSync()
	{		
		RouteEngine.OnLevelWasLoaded(-1);
		CharacterManager.OnLevelWasLoaded(-1);
		ObjectiveManager.OnLevelWasLoaded(-1);
		ZManager.OnLevelWasLoaded(-1);
		RayCasterManager.OnLevelWasLoaded(-1);
		AudioManager.OnLevelWasLoaded(-1);
		BuildingManager.OnLevelWasLoaded(-1);
		SpriteSet.OnLevelWasLoaded(-1);
		
		Application.LoadLevelAdditive(mNextLevel);
		
		ParamsObject po = LoadLevelHelper.ParamObject;
		ScenarioManager.OnLevelWasLoaded(po.mLevelToLoad);
		ScenarioManager.ActivateScenario();
		
		// The coroutine waits a frame before removing the loading objects and destroying this
		// screen.
		StartCoroutine(OnLevelWasLoadedLaterSync());
	}
	
	/// <summary>
	/// Called by TipsLoadingState once its timer finishes; it always takes the synchronous load
	/// path.
	/// </summary>
	void startFinalLevelLoading()
	{	
		loadLevelSync();
	}
}
