/*
 * Boots the app by loading its content bundles, then the first scene, while drawing a loader
 * screen of a background, an info block and two side characters. A small state machine drives
 * this; each state gets EnterState, per-frame Update and OnGui calls, and ChangeState switches
 * between states. On Android the flow finds the expansion (OBB) file through GooglePlayDownloader,
 * waits for storage or download, and extracts data.unity3d and then scenes.unity3d from inside it.
 * In the editor the same two bundles load from the working directory. Any load error leads to a
 * retry screen that restarts fetching. Other platforms stay in the empty state.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OBBLoader : MonoBehaviour
{
	public Font arialFont;
	public GameObject background;
	public GameObject blocInfo;
	public GameObject persoLeft;
	public GameObject persoRight;
	
	/// <summary>
	/// Side margins for the two characters in density-independent units; PositionGUI converts them
	/// to pixels with Screen.dpi / 160.
	/// </summary>
	public int persoLeftMarginLeftInDP;
	public int persoLeftMarginRightInDP;
	public int persoRightMarginLeftInDP;
	public int persoRightMarginRightInDP;
	
	/// <summary>
	/// Stays false for the first second after Start. While false, OnGUI draws nothing and the four
	/// textures stay hidden.
	/// </summary>
	bool visible = false;

	private static string MainOBBPath
	{
		get
		{
			string expPath =  GooglePlayDownloader.GetExpansionFilePath();
			return GooglePlayDownloader.GetMainOBBPath(expPath);
		}
	}
	
	// States
	public interface State
	{
		void EnterState( OBBLoader self );
		void LeaveState( OBBLoader self );
		void Update( OBBLoader self );
		void OnGui( OBBLoader self );
	}
	
	private class StateNull : State
	{
		public StateNull() {}
		public void EnterState( OBBLoader self ) {}
		public void LeaveState( OBBLoader self ) {}
		public void Update( OBBLoader self ) {}
		public void OnGui( OBBLoader self ) {}
	}
	
	/// <summary>
	/// ask the OBBLoader to get the OBB file from GooglePlayServices
	/// </summary>
	private class FetchOBB : State
	{
		public FetchOBB() {}
		
		/// <summary>
		/// An empty expansion path means external storage can't be reached. Otherwise a missing
		/// main OBB triggers a download request. HasPreDownloaded is written only while it still
		/// holds the -1 default, so it records once whether the file already existed (1) or had to
		/// be fetched (0) on the first run.
		/// </summary>
		public void EnterState( OBBLoader self )
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (!string.IsNullOrEmpty(expPath))
			{
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				
				int hasPreDownloaded = PlayerPrefs.GetInt("GooglePlay.HasPreDownloaded", -1);
				
				if (string.IsNullOrEmpty(mainPath))
				{
					GooglePlayDownloader.FetchOBB();
					
					if (hasPreDownloaded == -1)
					{
						PlayerPrefs.SetInt("GooglePlay.HasPreDownloaded", 0);
						PlayerPrefs.Save();
					}
				}
				else
				{
					if (hasPreDownloaded == -1)
					{
						PlayerPrefs.SetInt("GooglePlay.HasPreDownloaded", 1);
						PlayerPrefs.Save();
					}
				}
				// Calling Update straight away lets an OBB that is already present move on to
				// loading in this same call, without waiting a frame.
				Update(self);
			}
			else
			{
				self.ChangeState( new ExternalStorageUnavailable() );
			}
		}
		
		public void LeaveState( OBBLoader self )
		{
		}
		
		public void Update( OBBLoader self )
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			// Polled every frame until the main OBB path appears. The loaders are chained so that
			// data.unity3d loads before scenes.unity3d, and only then is the first level opened.
			if ( expPath == null )
			{
				self.ChangeState( new ExternalStorageUnavailable() );
			}
			else
			{
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				if ( mainPath != null )
				{				
					self.ChangeState( new LoadBundle("data.unity3d", new LoadBundle("scenes.unity3d", new LoadFirstLevel("AppInit"))) );
				}
			}
		}
		
		public void OnGui( OBBLoader self )
		{
			Color savedColor = GUI.color;
			Matrix4x4 savedMatrix = GUI.matrix;
			
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUI.color = Color.white; // don't scale button color on dark obb's
			GUI.matrix = ScaleMatrix;
			
			// Pressing the button re-enters FetchOBB, which runs the path checks and download
			// request again.
			if (GUILayout.Button(self.LocalizedTexts[LocalizedTextId.Resume], GUILayout.Width(375), GUILayout.Height(120)))
				self.ChangeState( new FetchOBB() );
			
			GUI.color = savedColor;
			GUI.matrix = savedMatrix;	// restore it afterwards
			
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
	}
	
	private class ExternalStorageUnavailable : State
	{
		public ExternalStorageUnavailable() {}
		
		public void EnterState( OBBLoader self ) {}
		
		public void LeaveState( OBBLoader self ) {}
		
		public void Update( OBBLoader self )
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			// Keeps polling, so the flow resumes by itself once storage becomes readable again.
			if ( expPath != null )
			{
				self.ChangeState( new FetchOBB() );
			}
		}
		
		public void OnGui( OBBLoader self )
		{
			Matrix4x4 savedMatrix = GUI.matrix;
			
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUI.matrix = ScaleMatrix;
			GUILayout.Label(self.LocalizedTexts[LocalizedTextId.StorageNotAvailable]);
			
			GUI.matrix = savedMatrix;	// restore it afterwards
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
	}
	
	private class LoadBundle : State
	{
		private string bundleName = string.Empty;
		private State nextState;
		private WWW download = null;
		private float progress = 0.0f;
		
		public LoadBundle( string bundleName, State nextState )
		{
			this.bundleName = bundleName;
			this.nextState = nextState;
		}
		
		public void EnterState( OBBLoader self )
		{
			// The download runs in a coroutine hosted by the loader MonoBehaviour, because states
			// are plain objects and can't start coroutines themselves.
			self.StartCoroutine(LoadBundles(self));
		}
		
		public void LeaveState( OBBLoader self ) {}
		
		public void Update( OBBLoader self )
		{
			if (download != null)
			{
				// Copied every frame so OnGui can draw the extraction progress from 0 to 1.
				progress = download.progress;
			}
		}
		
		public void OnGui( OBBLoader self )
		{
			Matrix4x4 savedMatrix = GUI.matrix;

			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUI.matrix = ScaleMatrix;
			GUILayout.Label(self.LocalizedTexts[LocalizedTextId.Extracting]);
			
			GUI.matrix = savedMatrix;	// restore it afterwards
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			// Quarter-screen spacers on both sides leave the progress bar at half the screen
			// width; on a 1280 px screen that is 320 px of space each side.
			GUILayout.Space(Screen.width / 4);
			GUILayout.HorizontalScrollbar(0, progress, 0, 1);
			GUILayout.Space(Screen.width / 4);
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}

		private IEnumerator LoadBundles(OBBLoader self)
		{
			// The jar:file URL with "!/" reads the named entry from inside the OBB zip, and the
			// app version code is the cache version, so a new build extracts again.
			download = WWW.LoadFromCacheOrDownload ("jar:file://" + MainOBBPath + "!/" + bundleName, AndroidUtils.VersionCode);
			download.threadPriority = ThreadPriority.High;
			
			yield return download;
				
			// Three outcomes: a download error shows that error text, a valid bundle is registered
			// with AssetLoader before moving to the chained next state, and an empty result shows
			// the localized no-data message.
			if (!string.IsNullOrEmpty(download.error))
			{
				self.ChangeState( new LoadFailed(download.error) );
			}
			else if(download.assetBundle != null)
			{	
				AssetLoader.AddBundle(download.assetBundle);
				self.ChangeState( nextState );
			}
			else
			{
				self.ChangeState( new LoadFailed(self.LocalizedTexts[LocalizedTextId.NoDataInBundle]) );
			}
		}
	}
	
	private class LoadEditorBundle : State
	{
		private string bundleName = string.Empty;
		private State nextState;
		private WWW download = null;
		private float progress = 0.0f;
		
		public LoadEditorBundle( string bundleName, State nextState )
		{
			this.bundleName = bundleName;
			this.nextState = nextState;
		}
		
		public void EnterState( OBBLoader self )
		{
			self.StartCoroutine(LoadBundles(self));
		}
		
		public void LeaveState( OBBLoader self ) {}
		
		public void Update( OBBLoader self )
		{
			if (download != null)
			{
				progress = download.progress;
			}
		}
		
		public void OnGui( OBBLoader self )
		{
			Matrix4x4 savedMatrix = GUI.matrix;

			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUI.matrix = ScaleMatrix;
			GUILayout.Label(self.LocalizedTexts[LocalizedTextId.Extracting]);
			
			GUI.matrix = savedMatrix;	// restore it afterwards
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(Screen.width / 4);
			GUILayout.HorizontalScrollbar(0, progress, 0, 1);
			GUILayout.Space(Screen.width / 4);
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}

		private IEnumerator LoadBundles(OBBLoader self)
		{
			// Same flow as LoadBundle, but the bundle is read straight from a file in the current
			// working directory, with no cache.
			download = new WWW( "file://" + Directory.GetCurrentDirectory() + "/" + bundleName);
			download.threadPriority = ThreadPriority.High;
			
			yield return download;
				
			if (!string.IsNullOrEmpty(download.error))
			{
				self.ChangeState( new LoadFailed(download.error) );
			}
			else if(download.assetBundle != null)
			{	
				AssetLoader.AddBundle(download.assetBundle);
				self.ChangeState( nextState );
			}
			else
			{
				self.ChangeState( new LoadFailed(self.LocalizedTexts[LocalizedTextId.NoDataInBundle]) );
			}
		}
	}
	
	private class LoadFailed : State
	{
		private string error = string.Empty;
		public LoadFailed( string error )
		{
			this.error = error;
		}
		
		public void EnterState( OBBLoader self )
		{
			// Logged once on entry; the Try Again button then restarts from FetchOBB.
			Debug.LogError(error);
		}
		
		public void LeaveState( OBBLoader self ) {}
		
		public void Update( OBBLoader self ) {}
		
		public void OnGui( OBBLoader self )
		{
			Color savedColor = GUI.color;
			Matrix4x4 savedMatrix = GUI.matrix;
			
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUI.color = Color.white; // don't scale button color on dark obb's
			GUI.matrix = ScaleMatrix;
			
			if (GUILayout.Button(self.LocalizedTexts[LocalizedTextId.TryAgain], GUILayout.Width(375), GUILayout.Height(120)))
				self.ChangeState( new FetchOBB() );
			
			GUI.color = savedColor;
			GUI.matrix = savedMatrix;	// restore it afterwards
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
	}
	
	private class LoadFirstLevel : State
	{
		private string level = string.Empty;
		
		public LoadFirstLevel( string level )
		{
			this.level = level;
		}
		
		public void EnterState( OBBLoader self )
		{
			// some visual cleanup steps
			Destroy(self.background);
			// Nulling the fields after Destroy makes the null checks in UpdateVisibility skip
			// these objects.
			self.background = null;
			Destroy(self.blocInfo);
			self.blocInfo = null;
			Destroy(self.persoLeft);
			self.persoLeft = null;
			Destroy(self.persoRight);
			self.persoRight = null;
			
			Application.LoadLevel(level);
		}
		
		public void LeaveState( OBBLoader self ) {}
		
		public void Update( OBBLoader self ) {}
		
		public void OnGui( OBBLoader self ) {}
	}
	
	public static Matrix4x4 ScaleMatrix
	{
		get
		{
			// Scale is dpi / 480 held between 0.33 and 0.66. For example, 320 dpi gives 0.667,
			// which is capped to 0.66, and a reported dpi of 0 gives 0.33.
			float scale = Mathf.Clamp(Screen.dpi/480.0f, 0.33f, 0.66f); // Cap GUI to 2/3.3 the LoaderUI size, prevents it from being too small on HD or really big on iPads
			float scaleDiff = (scale-1)*0.5f; // Additional scale diff used for positioning
			
			Vector3 trs = new Vector3(scale,scale,1);
			// With scaleDiff = (scale - 1) / 2, the translation keeps the screen center fixed. At
			// scale 0.5 the offset is +W/4, so a point at W/2 maps to 0.5 * W/2 + W/4 = W/2.
			Vector3 pos = new Vector3(-Screen.width*scaleDiff, -Screen.height*scaleDiff, 0);
			return Matrix4x4.TRS(pos,Quaternion.identity, trs);
		}
	}
	
	private State mCurrentState = new StateNull();
	
	#region Dictionary
	
	private enum LocalizedTextId
	{
		Resume,
		StorageNotAvailable,
		Extracting,
		NoDataInBundle,
		TryAgain
	}

	private Dictionary<LocalizedTextId, string> LocalizedTexts;
	
	#endregion

	void Awake()
	{
		// Make sure no time scale is affecting our loading
		Time.timeScale = 1.0f;

		// French devices get French texts; every other system language gets English.
		if (Application.systemLanguage == SystemLanguage.French)
		{
			LocalizedTexts = new Dictionary<LocalizedTextId, string>()
			{
				{ LocalizedTextId.Resume, "Reprendre" },
				{ LocalizedTextId.StorageNotAvailable, "Mémoire externe indisponible! Assure-toi qu'une carte mémoire est insérée et que l'appareil n'est pas en cours d'utilisation par un ordinateur." },
				{ LocalizedTextId.Extracting, "Extraction en cours..." },
				{ LocalizedTextId.NoDataInBundle, "Aucune donnée trouvée dans le Bundle" },
				{ LocalizedTextId.TryAgain, "Réessayer" }
			};
		}
		else
		{
			LocalizedTexts = new Dictionary<LocalizedTextId, string>()
			{
				{ LocalizedTextId.Resume, "Resume" },
				{ LocalizedTextId.StorageNotAvailable, "External memory is not available! Make sure that a memory card is inserted and that the device is not being used by a computer." },
				{ LocalizedTextId.Extracting, "Extracting..." },
				{ LocalizedTextId.NoDataInBundle, "No Data found in Bundle" },
				{ LocalizedTextId.TryAgain, "Try Again" }
			};
		}
		AutoRotateUtils.ConfigureLandscapeAutorotate();
	}
	
	void Start()
	{
		// The background appears after a one-second delay, while layout is done now so the
		// textures already have their positions when shown.
		StartCoroutine(SetBackgroundVisible());
		PositionGUI();
		UpdateVisibility();

		// Android fetches the OBB, and the editor loads local bundle files; other platforms never
		// leave StateNull.
		if (Application.platform == RuntimePlatform.Android)
		{
			ChangeState( new FetchOBB() );
		}
		else if (Application.isEditor)
		{ 
			ChangeState( new LoadEditorBundle("data.unity3d", new LoadEditorBundle("scenes.unity3d", new LoadFirstLevel("AppInit"))) );
		}
	}
	
	
	private IEnumerator SetBackgroundVisible()
	{
		yield return new WaitForSeconds(1.0f);
		
		visible = true;
		
		UpdateVisibility();
	}
	
	private void UpdateVisibility()
	{
		if (background != null)
		{
			background.guiTexture.enabled = visible;
		}
		
		if (blocInfo != null)
		{
			blocInfo.guiTexture.enabled = visible;
		}
		
		if (persoLeft != null)
		{
			persoLeft.guiTexture.enabled = visible;
		}
		
		if (persoRight != null)
		{
			persoRight.guiTexture.enabled = visible;
		}
	}
	
	// This function is used to scale and center the GUITextures on different devices
	private void PositionGUI()
	{
		// Converts density-independent units to pixels; some devices report a dpi of 0, which
		// falls back to a factor of 1.
		float scaleFactor = (Screen.dpi/160.0f);
		if (scaleFactor == 0.0f) {
			scaleFactor = 1.0f;
		}
		float screenAspect = (float) Screen.width / (float) Screen.height;
		
		GUITexture bg = background.guiTexture;
		float bgAspect = (float) bg.texture.width / (float) bg.texture.height;
		
		// Scales the background to cover the whole screen and crops the overflow. Example: a 2:1
		// image on a 16:9 screen (1.778) gives 1.125, so it is 1.125 screen widths wide and one
		// screen high; a ratio below 1 instead makes it taller than the screen.
		float stretchAmount = (bgAspect / screenAspect);
		float w = stretchAmount < 1.0f ? Screen.width : Screen.width * stretchAmount;
		float h = stretchAmount < 1.0f ? Screen.height / stretchAmount : Screen.height;
		
		bg.pixelInset = new Rect(w * -0.5f, h * -0.5f, w, h);

		GUITexture ble = blocInfo.guiTexture;
		int aw = ble.texture.width;
		int ah = ble.texture.height;
		
		int bw = Screen.width;
		int bh = Screen.height;
		
		float cx = ((float)bw/aw);
		float cy = ((float)bh/ah);
		// Fits the info block inside the screen while keeping its aspect. Example: a 1024x512
		// texture on 1280x720 gives factors 1.25 and 1.406, so min 1.25 yields 1280x640, centered.
		float s = Mathf.Min(cx,cy);
		float sw = aw * s;
		float sh = ah * s;
		
		ble.pixelInset = new Rect(sw * -0.5f, sh * -0.5f, sw, sh);

		// Initialize vars
		float persoLeftMarginLeft = scaleFactor * persoLeftMarginLeftInDP;
		float persoLeftMarginRight = scaleFactor * persoLeftMarginRightInDP;
		
		// Position left perso
		GUITexture blocInfo1 = this.blocInfo.guiTexture;
		// blx is the info block's left edge in pixels, taken as its anchor x times the screen
		// width plus its inset start, minus the right margin. The left character sits with its
		// right edge there.
		float blx = blocInfo1.transform.position.x*Screen.width + blocInfo1.pixelInset.xMin - persoLeftMarginRight;
		GUITexture plg = persoLeft.guiTexture;
		float maxSide = plg.texture.width + persoLeftMarginLeft + persoLeftMarginRight;
		int pi = plg.texture.height;
		
		// Temp vars
		float xS = Mathf.Min(blx, maxSide);
		int yS = Mathf.Min(Screen.height, pi);
		
		float NcalX = xS / maxSide;
		float NcalY = ((float)yS) / pi;
		
		// The character shrinks by the smaller of two ratios: the free width against its width
		// plus margins, and the screen height against its height. It never grows past its texture
		// size and stays on the bottom edge.
		float Ncal = Mathf.Min(NcalX,NcalY);
		
		float plw = (maxSide - persoLeftMarginLeft - persoLeftMarginRight) * Ncal;
		float plh = pi * Ncal;
		
		plg.pixelInset = new Rect(blx - plw, 0, plw, plh);
		
		// Initialize vars
		float persoRightMarginLeft = scaleFactor * persoRightMarginLeftInDP;
		float persoRightMarginRight = scaleFactor * persoRightMarginRightInDP;
		
		// Position right perso
		GUITexture blocInfo2 = this.blocInfo.guiTexture;
		// The right character mirrors the left one. It starts past the block's right edge plus its
		// left margin, and its width is limited by the space left before the screen's right edge.
		float blx2 = blocInfo2.transform.position.x*Screen.width + blocInfo2.pixelInset.xMax + persoRightMarginLeft;
		GUITexture prg = persoRight.guiTexture;
		float maxSide2 = prg.texture.width + persoRightMarginLeft + persoRightMarginRight;
		int pi2 = prg.texture.height;
		
		// Temp vars
		float xS2 = Mathf.Min(Screen.width - blx2, maxSide2);
		int yS2 = Mathf.Min(Screen.height, pi2);
		
		float NcalX2 = xS2 / maxSide2;
		float NcalY2 = ((float)yS2) / pi2;
		
		float Ncal2 = Mathf.Min(NcalX2,NcalY2);
		
		float prw = (maxSide2 - persoRightMarginLeft - persoRightMarginRight) * Ncal2;
		float prh = pi2 * Ncal2;
		
		prg.pixelInset = new Rect(blx2, 0, prw, prh);
	}
	
	/// <summary>
	/// hardcode GUI position, color and style within the "OnGui" and "Update" methods.
	///  </summary>
	private void OnGUI()
	{
		if (visible)
		{
			GUI.skin.font = arialFont;
			GUI.color = Color.black;
			GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));
			// The layout area covers the full screen, and the current state draws its own centered
			// content inside it.
			mCurrentState.OnGui(this);
			GUILayout.EndArea();
		}
	}
	
	private void Update()
	{
		if (Application.isEditor)
		{
			// Runs the layout every frame only in the editor, so resizing the game view lays the
			// textures out again.
			PositionGUI();
		}
		mCurrentState.Update(this);
	}
	
	/// <summary>
	/// The new state is assigned before EnterState runs, so an EnterState that calls ChangeState
	/// itself, as FetchOBB's can, leaves that later state current.
	/// </summary>
	private void ChangeState( State newState )
	{
		if (mCurrentState != null)
			mCurrentState.LeaveState(this);
		
		mCurrentState = newState;

		if (mCurrentState != null)
			mCurrentState.EnterState(this);
	}


}
