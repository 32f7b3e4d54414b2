/*
 * Runs a splash-screen sequence as a list of small states and then loads a scene. Init builds the
 * list once. It picks images and timings by platform, or a command-line step when the splash is
 * disabled, and always appends a wait for localisation and a final load step. Start enters the
 * first state. From then on each state moves the flow on itself by calling NextState, mostly from
 * its Update, while this component's Update passes each frame to the current state. A left click
 * skips ahead through states that report CanSkip. The image states find their quad by GameObject
 * name, so the name given when the quad is created must match the one passed to the state.
 */
using UnityEngine;

using System;
using System.Globalization;

using System.IO;

using System.Collections;
using System.Collections.Generic;


public class LoadLevelAtEndOfFrame : MonoBehaviour
{
	/// <summary>
	/// Index in mStateFlow of the next state to enter, not of the current one; NextState enters the
	/// state at this index and then increments it.
	/// </summary>
	private int CurrentIndex;
	/// <summary>
	/// Ordered states built once by Init, which always ends the list with StateWaitForLocales and
	/// then StateLoadEndOfFrame.
	/// </summary>
	private State[] mStateFlow;
	/// <summary>
	/// Scene name read by StateLoadEndOfFrame when it is entered. It is public so it can be set on
	/// the component, and StateReadCommandLine may overwrite it with "LevelLoader" before then.
	/// </summary>
	public string levelToLoad = string.Empty;
	/// <summary>
	/// Enables click-to-skip in Update; nothing shown here changes it.
	/// </summary>
	private bool endOnClick = true;
	/// <summary>
	/// Starts as a no-op state so the first ChangeState and any Update before it have a state to
	/// call.
	/// </summary>
	private State mCurrentState = new StateNull();
	
	/// <summary>
	/// Leaves the old state, then stores and enters the new one. The field is assigned before
	/// EnterState runs. So a state that calls NextState from its own EnterState (StateHide,
	/// StateDisplayDashboard, StateReadCommandLine) re-enters here with itself as the state being
	/// left, and the flow moves on within the same frame.
	/// </summary>
	private void ChangeState(State newState)
	{
		if (mCurrentState != null) {
			mCurrentState.LeaveState (this);
		}
		mCurrentState = newState;
		
		if (mCurrentState != null) {
			mCurrentState.EnterState (this);
		}
	}
	
	/// <summary>
	/// Static, so it keeps its value across instances and scene loads in the same process;
	/// StateReadCommandLine increments it on each screenshot run, giving level 1, then 2, and so
	/// on.
	/// </summary>
	private static int currentLevel = 0;
	
	
	/// <summary>
	/// Execute the next state 
	/// </summary>
	private void NextState()
	{
		// Past the end of the flow this does nothing and the current state stays active. The skip
		// loop in Update relies on the last state refusing to skip, or it would keep calling this
		// forever.
		if(CurrentIndex < mStateFlow.Length)
		{
			ChangeState(mStateFlow[CurrentIndex++]);
		}
	}
	
	private void Start()
	{
		// Init must run before the first NextState, since NextState reads mStateFlow.
		Init();
		
		NextState();
	}
	
	private void Update()
	{
		// The current state may call NextState inside this call, so mCurrentState can be a
		// different state once it returns.
		mCurrentState.Update(this);
		
		// A skip starts only if the state showing at the click is skippable; the loop then
		// advances until it reaches one that is not. On PC, a click during the first image's
		// StateDisplay enters StateFadeOut, which is skippable and whose LeaveState destroys the
		// image, then the StateWait after it, which stops the loop. The loop always ends because
		// every flow finishes with StateLoadEndOfFrame, whose CanSkip is false.
		if(endOnClick && Input.GetMouseButtonDown(0) && mCurrentState.CanSkip(this))
		{
			while(mCurrentState.CanSkip(this))
			{
				NextState();
			}
		}
	}
	
	/// <summary>
	/// Loads the texture from external data and instantiates the splash prefab under the texture's
	/// name, so the image states can find it with GameObject.Find.
	/// </summary>
	private Texture InstantiateGameObject(string textureName)
	{
		Texture textureCache = ExternalData.LoadTextureFromExternalData(textureName);
		
		GameObject obj = Instantiate(AssetLoader.Load<GameObject>("Prefabs/SplashScreen")) as GameObject;
		obj.name = textureName;
		obj.renderer.material.mainTexture = textureCache;
		return textureCache;
	}
	
	/// <summary>
	/// Builds one image sequence per line of Splash.txt and creates each quad up front. The first
	/// listed image is shown at once with no fade in, for 2 (5 in fullscreen). Each later image
	/// fades in over 0.5 and then shows for 2. Every image then fades out over 0.5 and is followed
	/// by StateWait(0.0f), which waits 2 in fullscreen and gives the skip loop its stopping point.
	/// </summary>
	private void SetupPCMac(List<State> states)
	{
		//Pour le Mac ce sont les mêmes textures -> On rentre dans le cas windows	
		string[] splashArray = ExternalData.LoadTextFromExternalData("Splash.txt").Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < splashArray.Length; i++)
		{
			// Split already drops zero-length entries, so this catches lines made only of spaces
			// or tabs. i still counts them, so if such a line comes first no image gets the
			// first-image sequence.
			if (string.IsNullOrEmpty(splashArray[i].Trim()))
			{
				continue;
			}
			// The name is used untrimmed both as the object name and in the states, so the two
			// stay matched.
			string textureName = splashArray[i];
			//Image logos
			InstantiateGameObject(textureName);
			if (i == 0)
			{
				states.Add(new StateDisplay(textureName, 2.0f, 3.0f));
			}
			else
			{
				states.Add(new StateFadeIn(textureName, 0.5f));
				states.Add(new StateDisplay(textureName, 2.0f));
			}
			states.Add(new StateFadeOut(textureName, 0.5f));
			states.Add(new StateWait(0.0f));
		}
	}
	
	/// <summary>
	/// Initialises the dashboard, waits 1 (3 in fullscreen), then shows one splash image chosen by
	/// device. That image is 1024x768 in iPad mode, otherwise 960x640 on high-definition screens
	/// and 480x320 below that. StateWaitForSplashScreen loads the image asynchronously and must
	/// come before the fade states, because they look up the object it creates.
	/// </summary>
	private void SetupiOS(List<State> states)
	{
		//Display for Application that have been already started
		states.Add(new StateDisplayDashboard());
		states.Add(new StateWait(1.0f));
		
		//Image Background
		string lang = LanguageBinding.GetDefaultLanguageCode();
		string image = string.Empty;
		string ipadPath = "Splash/";
		
		if(LORVOZAConfig.isIpadMode)
		{
			image = "Splashfentera_1024X768.png"; 
		}
		else 
		{
			if(PlatformConfig.IsHiDef)
			{
				image = "Splashfentera_960X640.png";
			}
			else
			{
				image = "Splashfentera_480X320.png";
			}
		}
		
		// For example, a non-iPad high-definition device gets "Splash/Splashfentera_960X640.png",
		// which is also the GameObject name the later states search for.
		string fileName = ipadPath + image;
		
		states.Add(new StateWaitForSplashScreen(fileName));
		states.Add(new StateFadeIn(fileName, 0.5f));
		states.Add(new StateDisplay(fileName, 2.0f));
		states.Add(new StateFadeOut(fileName, 0.5f));
		states.Add(new StateWait(0.0f));   
	}
	
	/// <summary>
	/// Adds no states, so on Android the flow is only the locale wait and the level load.
	/// </summary>
	private void SetupAndroid(List<State> states)
	{
	}
	
	/// <summary>
	/// Init foo. Must
	///  - find the files that contains the list of textures to load
	///  - load this textures and create the corresponded game objects with the textures
	///  - create the stateWait (how long the texture will be display)
	/// </summary>
	private void Init()   
	{
		List<State> states = new List<State>();
		
		if(ConfigSwitcher.IsSplashScreenDisabled)
		{
			//LoadLevelAtEndOfframe is implicitly associated with the splash screen
			//But there are valid reasons not to display it. For example, to directly load a level
			//This is a bit of a hack, since the best would be to have a LoadLevel.xaml that would
			//distinguish the two.
			states.Add(new StateReadCommandLine());
		}
		else if (PlatformConfig.IsPCMac)
		{
			SetupPCMac(states);
		}
		else if(PlatformConfig.CurrentPlatform == Platform.Android)
		{
			SetupAndroid(states);
		}
		else //iOS
		{
			SetupiOS(states);
		}
		
		// Appended on every path and in this order: the load step runs only after localisation is
		// ready, and as the last state it also ends the skip loop.
		states.Add(new StateWaitForLocales());
		states.Add(new StateLoadEndOfFrame());
		
		mStateFlow = states.ToArray();
	}
	
	/// <summary>
	/// Contract for one step of the flow: EnterState when it becomes current, Update each frame
	/// while current, LeaveState when replaced, and CanSkip to say whether a click may move past
	/// it. A state ends itself by calling eh.NextState.
	/// </summary>
	private interface State
	{
		void EnterState(LoadLevelAtEndOfFrame eh);
		
		void Update(LoadLevelAtEndOfFrame eh);
		
		void LeaveState(LoadLevelAtEndOfFrame eh);
		
		bool CanSkip(LoadLevelAtEndOfFrame eh);
	}
	
	/// <summary>
	/// Placeholder current state until Start enters the first real one; it does nothing and allows
	/// skipping.
	/// </summary>
	class StateNull : State
	{
		public StateNull()
		{
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip(LoadLevelAtEndOfFrame eh)
		{
			return true;
		}
	}
	
	/// <summary>
	/// Base for states that act on a splash quad found by backgroundName. Its defaults do nothing
	/// and allow skipping, so each image state here can be skipped by a click, since none of them
	/// overrides CanSkip.
	/// </summary>
	abstract class StateBackground : State
	{
		public StateBackground(string backgroundName)
		{
			this.backgroundName = backgroundName;
		}
		
		public string backgroundName
		{
			get;
			protected set;
		}
		
		public virtual void EnterState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public virtual void Update(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public virtual void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public virtual bool CanSkip(LoadLevelAtEndOfFrame eh)
		{
			return true;
		}
	}
	
	/// <summary>
	/// Brings its image from black to full colour by scaling RGB, with alpha held at 1.
	/// </summary>
	class StateFadeIn : StateBackground
	{
		private float fadeTime;
		private Timer splashScreenTimer = new Timer();
		
		public StateFadeIn(string backgroundName, float fadeTime)
			: base(backgroundName)
		{
			this.fadeTime = fadeTime;
		}
		
		public override void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			Vector3 tGoPos = go.transform.position;
			tGoPos.z = -101;
			go.transform.position = tGoPos;
			
			go.renderer.material.color = new Color(0, 0, 0, 1);
			
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
			
		}
		
		public override void Update(LoadLevelAtEndOfFrame eh)
		{
			splashScreenTimer.Update();
			// Fraction of the fade elapsed, capped at 1; with fadeTime 0.5 and a timer reading of
			// 0.25 the colour is 0.5 grey.
			float interval = Mathf.Min(splashScreenTimer.getTime() / fadeTime, 1);
			GameObject go = GameObject.Find(backgroundName);
			go.renderer.material.color = new Color(interval, interval, interval, 1);
			
			// Strictly greater, so a frame that reaches exactly fadeTime draws full colour and the
			// flow moves on a later frame.
			if(splashScreenTimer.getTime() > fadeTime)
			{
				eh.NextState();
			}
		}
	}
	
	/// <summary>
	/// Wraps another image state. On entry it swaps the quad's material for the named one and plays
	/// that material's movie and audio. It then hands every call, CanSkip included, to the wrapped
	/// state.
	/// </summary>
	class StatePlayMovie : State
	{
		private StateBackground content;
		private string materialName;
		
		public StatePlayMovie(StateBackground content, string materialName)
		{
			this.content = content;
			this.materialName = materialName;
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(content.backgroundName);
			
			MeshRenderer rndr = go.GetComponent<MeshRenderer>();
			rndr.material = AssetLoader.Load<Material>(materialName);
			
			Material material = rndr.material;
			MovieTexture mTex = material.mainTexture as MovieTexture;
			
			// A separate GameObject at a fixed position carries the AudioSource that plays the
			// movie's audio clip.
			GameObject audObjeTmp = new GameObject();
			audObjeTmp.AddComponent<AudioSource>();
			audObjeTmp.transform.position = new Vector3(512, -384, -1000);
			audObjeTmp.audio.clip = mTex.audioClip;
			audObjeTmp.audio.Play();
			mTex.Play();
			
			// The wrapped state's EnterState runs after playback starts, so a wrapped
			// StateWaitMovieEnd already sees the movie playing.
			content.EnterState(eh);
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
			content.Update(eh);
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
			content.LeaveState(eh);
		}
		
		public bool CanSkip(LoadLevelAtEndOfFrame eh)
		{
			return content.CanSkip(eh);
		}
	}
	
	/// <summary>
	/// Shows its image at full colour until the timer passes displayDuration, plus
	/// waitLongerDurationOnFullscreen in fullscreen; the two-argument constructor leaves that extra
	/// time at 0.
	/// </summary>
	class StateDisplay : StateBackground
	{
		private float displayDuration;
		private float waitLongerDurationOnFullscreen;
		private Timer splashScreenTimer = new Timer();
		
		public StateDisplay(string backgroundName, float displayDuration)
			: base(backgroundName)
		{
			this.displayDuration = displayDuration;
		}
		
		public StateDisplay(string backgroundName, float displayDuration, float waitLongerDurationOnFullscreen)
			: base(backgroundName)
		{
			this.displayDuration = displayDuration;
			this.waitLongerDurationOnFullscreen = waitLongerDurationOnFullscreen;
		}
		
		public override void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			Vector3 tGoPos = go.transform.position;
			tGoPos.z = -101;
			go.transform.position = tGoPos;
			
			go.renderer.material.color = new Color(1, 1, 1, 1);
			
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
			
		}
		
		public override void Update(LoadLevelAtEndOfFrame eh)
		{
			splashScreenTimer.Update();
			// For the first PC image, StateDisplay(name, 2.0f, 3.0f) advances after 5 in
			// fullscreen and after 2 otherwise.
			if(splashScreenTimer.getTime() > displayDuration + (Screen.fullScreen ? waitLongerDurationOnFullscreen : 0f))
			{
				eh.NextState();
			}
		}
	}
	
	/// <summary>
	/// Turns off the quad's renderer and advances at once from EnterState, so it is current for no
	/// frame.
	/// </summary>
	class StateHide : StateBackground
	{
		public StateHide(string backgroundName)
			: base(backgroundName)
		{
		}

		public override void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			go.renderer.enabled = false;

			eh.NextState();
		}
	}
	
	/// <summary>
	/// Shows its quad at full colour and advances on the first Update where the movie texture on
	/// its material is no longer playing.
	/// </summary>
	class StateWaitMovieEnd : StateBackground
	{
		private MovieTexture mTex;
		
		public StateWaitMovieEnd(string backgroundName) : base(backgroundName)
		{
		}
		
		public override void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			
			Vector3 tGoPos = go.transform.position;
			tGoPos.z = -101;
			go.transform.position = tGoPos;
			
			go.renderer.material.color = new Color(1, 1, 1, 1);
			
			MeshRenderer rndr = go.GetComponent<MeshRenderer>();
			Material material = rndr.material;
			mTex = material.mainTexture as MovieTexture;
		}
		
		public override void Update(LoadLevelAtEndOfFrame eh)
		{
			if(!mTex.isPlaying)
			{
				eh.NextState();
			}
		}
	}
	
	/// <summary>
	/// Works like StateFadeIn in reverse, from full colour to black. LeaveState then destroys the
	/// quad, so no later state can find an image by that name.
	/// </summary>
	class StateFadeOut : StateBackground
	{
		private float fadeTime;
		private Timer splashScreenTimer = new Timer();
		
		public StateFadeOut(string backgroundName, float fadeTime)
			: base(backgroundName)
		{
			this.fadeTime = fadeTime;
		}
		
		public override void EnterState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			Vector3 tGoPos = go.transform.position;
			tGoPos.z = -101;
			go.transform.position = tGoPos;
			go.renderer.material.color = new Color(1, 1, 1, 1);
			
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}
		
		public override void Update(LoadLevelAtEndOfFrame eh)
		{
			splashScreenTimer.Update();
			// With fadeTime 0.5 and a reading of 0.4, interval is 1 - 0.8 = 0.2.
			float interval = 1.0f - Mathf.Min(splashScreenTimer.getTime() / fadeTime, 1);
			GameObject go = GameObject.Find(backgroundName);
			go.renderer.material.color = new Color(interval, interval, interval, 1);
			
			if(splashScreenTimer.getTime() > fadeTime)
			{
				eh.NextState();
			}
		}
		
		/// <summary>
		/// Also runs when a click skips through this state, so a skipped image is removed as well.
		/// </summary>
		public override void LeaveState(LoadLevelAtEndOfFrame eh)
		{
			GameObject go = GameObject.Find(backgroundName);
			Destroy(go);        
		}
	}
	
	/// <summary>
	/// Final state: it starts a coroutine that yields once, hides the activity view and loads
	/// levelToLoad through LoadLevelHelper.
	/// </summary>
	class StateLoadEndOfFrame : State
	{
		private string levelToLoad;
		
		public StateLoadEndOfFrame()
		{
		}
		
		private IEnumerator loadEndNextFrame()
		{
			yield return new WaitForSeconds(0);
			
			EtceteraWrapper.hideActivityView();
			LoadLevelHelper.LoadLevel(levelToLoad);
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
			// Read on entry, not in the constructor, because Init builds this state before
			// StateReadCommandLine may change eh.levelToLoad.
			levelToLoad = eh.levelToLoad;
			eh.StartCoroutine(loadEndNextFrame());
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip(LoadLevelAtEndOfFrame eh)
		{
			//the end of the stateFlow must be launched
			return false;
		}
	}
	
	/// <summary>
	/// Holds the flow, with no skipping, until the application orientation is anything other than
	/// Portrait.
	/// </summary>
	class StateWaitForAppropriateRotation : State
	{
		public StateWaitForAppropriateRotation()
		{
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{           
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
			if(OrientationBinding.applicationOrientation != DeviceOrientation.Portrait)
			{
				eh.NextState();
			}
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip (LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}
	
	/// <summary>
	/// Initialises the dashboard unless LORVOZAConfig.AppleDemoBuild is set, then advances at once
	/// from EnterState.
	/// </summary>
	class StateDisplayDashboard : State
	{
		public StateDisplayDashboard()
		{
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
			if (!LORVOZAConfig.AppleDemoBuild)
			{
				LORVOZADashboardBinding.Init();
			}
			
			eh.NextState();
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip (LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}
	
	/// <summary>
	/// Pause that cannot be skipped; StateWait(1.0f) advances after 1, or after 3 in fullscreen.
	/// </summary>
	class StateWait : State
	{
		private float duration;
		private Timer splashScreenTimer = new Timer();
		
		public StateWait(float duration)
		{
			this.duration = duration;
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{           
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
			splashScreenTimer.Update();
			//Attendre ~2 sec de plus si on est en fullscreenMode, sinon c'est trop rapide
			if(splashScreenTimer.getTime() > duration + (Screen.fullScreen ? 2.0f : 0.0f))
			{
				eh.NextState();
			}
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip (LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}
	
	/// <summary>
	/// Polls each frame and advances once LocalizationManager reports the locale initialised; it
	/// cannot be skipped.
	/// </summary>
	class StateWaitForLocales : State
	{
		public StateWaitForLocales()
		{
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
			if(LocalizationManager.IsLocaleInitialized())
			{
				eh.NextState();
			}
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip (LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}
	
	/// <summary>
	/// Starts an asynchronous load on entry. Once the load is done, it creates the splash quad
	/// named after the file path, so the image states that follow can find it.
	/// </summary>
	class StateWaitForSplashScreen : State
	{
		private WWW textureWWW;
		private string textureName;
		
		public StateWaitForSplashScreen(string textureName)
		{
			this.textureName = textureName;
		}
		
		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
			textureWWW = ExternalData.LoadAsyncWWW(textureName);
		}
		
		public void Update(LoadLevelAtEndOfFrame eh)
		{
			if(textureWWW.isDone)
			{
				GameObject go = Instantiate(AssetLoader.Load<GameObject>("Prefabs/SplashScreen")) as GameObject;
				go.name = textureName;
				go.renderer.material.mainTexture = textureWWW.texture;
				if(!LORVOZAConfig.isIpadMode)
				{
					// Outside iPad mode the quad is scaled to 960x640 whichever phone image was
					// loaded.
					go.transform.localScale = new Vector3(960, 640, 1);
				}

				eh.NextState();
			}
		}
		
		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}
		
		public bool CanSkip (LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}

	/// <summary>
	/// Used when the splash is disabled: it reads the command line, may choose a level, and
	/// advances at once. "Level-N" as the first argument after the program stores N and targets the
	/// LevelLoader scene. "screenshot", in any case, creates a Screenshot folder, disables scenario
	/// and bonus, and targets the next level from a per-process counter. Any other argument leaves
	/// levelToLoad unchanged.
	/// </summary>
	class StateReadCommandLine : State
	{
		public StateReadCommandLine()
		{
		}

		public void EnterState(LoadLevelAtEndOfFrame eh)
		{
			string[] args = CommandLineArguments.GetCommandLineArgs();
			if (args.Length > 1 && args[1].StartsWith("Level-"))
			{
				// "Level-12" becomes "12" after the six-character prefix, giving 12; a non-numeric
				// remainder makes int.Parse throw.
				int level = int.Parse(args[1].Substring(6), CultureInfo.InvariantCulture);
				ParamsObject paramObj = LoadLevelHelper.ParamObject;

				paramObj.mLevelToLoad = level;
				paramObj.mSceneToLoad = "LevelLoader";
				eh.levelToLoad = "LevelLoader";
			}
			else
			{
				string[] Args = CommandLineArguments.GetCommandLineArgs();
				if (Args.Length > 1 && Args[1].ToLower() == "screenshot")
				{
					if (!Directory.Exists(System.Environment.CurrentDirectory + "/Screenshot"))
					{
						Directory.CreateDirectory(System.Environment.CurrentDirectory + "/Screenshot");
					}
					
					ConfigSwitcher.IsScenarioDisabled = true;
					ConfigSwitcher.IsBonusDisabled = true;
					// Incremented before use, so the first screenshot run loads level 1.
					currentLevel++;
					ParamsObject paramObj = LoadLevelHelper.ParamObject;
					paramObj.mLevelToLoad = currentLevel;
					paramObj.mSceneToLoad = "LevelLoader";
					eh.levelToLoad = "LevelLoader";
				}
			}

			eh.NextState();
		}

		public void Update(LoadLevelAtEndOfFrame eh)
		{
		}

		public void LeaveState(LoadLevelAtEndOfFrame eh)
		{
		}

		public bool CanSkip(LoadLevelAtEndOfFrame eh)
		{
			return false;
		}
	}
}
