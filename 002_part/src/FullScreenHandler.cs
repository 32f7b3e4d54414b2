/*
 * Applies the saved fullscreen setting and builds a GUI matrix that fits a 1024x768 layout to any
 * screen. Awake stores the desktop resolution in static defaultRes and keeps the object across
 * scene loads. Start applies the saved mode. Update polls Screen.fullScreen, saves any change and
 * reapplies the mode. This code only picks WINDOWED or CENTER_BY_FULLSCREEN.
 */
using UnityEngine;

public class FullScreenHandler : MonoBehaviour 
{
	public const int PreferredWidth  = 1024;
	public const int PreferredHeight = 768;
	
	private bool lastFullscreen;

	/// <summary>
	/// Scales uniformly by the tighter dimension and centres the rest. For 1920x1080, the aspect
	/// 1.78 is at least 1.33, so ratio = 1080/768 = 1.40625. The layout is then 1440 wide, and x is
	/// shifted by (1920-1440)/2 = 240.
	/// </summary>
	public static Matrix4x4 GuiMatrix { 
		get {
			if( (float) Screen.width / (float) Screen.height >= PreferredWidth / (float) PreferredHeight )
			{
				float ratio = Screen.height / (float) PreferredHeight;
				Vector3 scale = new Vector3( ratio , ratio , 1f );
				
				Vector3 translate = new Vector3( (Screen.width - ratio * PreferredWidth) * 0.5f , 0 , 0 );
				
				return Matrix4x4.TRS( translate , Quaternion.identity , scale );
			}
			else
			{
				// Narrower screens fit the width instead. For 1024x1024, ratio is 1 and y is
				// shifted by (1024-768)/2 = 128.
				float ratio = Screen.width / (float) PreferredWidth;
				Vector3 scale = new Vector3( ratio , ratio , 1f );
				Vector3 translate = new Vector3( 0 , (Screen.height - ratio * PreferredHeight) * 0.5f , 0 );
			
				return Matrix4x4.TRS( translate , Quaternion.identity , scale );
			}
		}
	}
	
	private static Resolution defaultRes;
	
	public void Awake()
	{
		defaultRes = Screen.currentResolution;
		DontDestroyOnLoad( gameObject );
	}
	
	public void Start()
	{
		// Seeding from the save stops Update from treating the starting state as a change.
		lastFullscreen = SaveGameGlobals.Instance.Fullscreen;
		
		Screen.fullScreen = SaveGameGlobals.Instance.Fullscreen;
		
		SetFullscreenStrategy( Screen.fullScreen ? ConfigSwitcher.FullScreenStrategyType.CENTER_BY_FULLSCREEN : ConfigSwitcher.FullScreenStrategyType.WINDOWED );
	}
	
	void SetFullscreenStrategy( ConfigSwitcher.FullScreenStrategyType strategy )
	{
		switch( strategy )
		{	
			case ConfigSwitcher.FullScreenStrategyType.WINDOWED:
			SetWindowed();
				break;
				
			case ConfigSwitcher.FullScreenStrategyType.CENTER_BY_FULLSCREEN:
			SetFullScreenCenter();
				break;
				
			case ConfigSwitcher.FullScreenStrategyType.RESIZE_RESOLUTION:
			SetChangeResolution();
				break;
				
			case ConfigSwitcher.FullScreenStrategyType.STRETCH_SCREEN_TO_FULLSCREEN:
			SetStretch();
				break;
		}
	}
	
	void SetWindowed()
	{
		Screen.SetResolution( PreferredWidth , PreferredHeight , false );
	}
	
	void SetFullScreenCenter()
	{
		Screen.SetResolution( defaultRes.width , defaultRes.height , true );
	}
	
	void SetChangeResolution()
	{
		Resolution bestRes = CalculateBestResolution();
		Screen.SetResolution( bestRes.width , bestRes.height , true );
	}
	
	void SetStretch()
	{
		Screen.SetResolution( defaultRes.width , defaultRes.height , true );
	}
	
	/// <summary>
	/// Only modes of at least 1024x768 count. Modes whose aspect exactly equals the desktop's
	/// (float equality) are preferred, then any others. If none qualify, the current resolution is
	/// used.
	/// </summary>
	static Resolution CalculateBestResolution()
	{
		float aspectRatio = defaultRes.width / (float) defaultRes.height;
		Resolution[] resolutions = Screen.resolutions;
		System.Collections.Generic.List<Resolution> candidates = new System.Collections.Generic.List<Resolution>();
		System.Collections.Generic.List<Resolution> backups    = new System.Collections.Generic.List<Resolution>();

		foreach( var res in resolutions )
		{
			if( res.width < PreferredWidth )
				continue;
			
			if( res.height < PreferredHeight )
				continue;
			
			float ratio = res.width / (float) res.height;
			if( ratio == aspectRatio )
				candidates.Add( res );
			else
				backups.Add( res );
		}
		
		if( candidates.Count > 0 )
			return BestResolutionIn( candidates );
		
		if( backups.Count > 0 )
			return BestResolutionIn( backups );
		
		return Screen.currentResolution;
	}

	static Resolution BestResolutionIn( System.Collections.Generic.List<Resolution> resolutions )
	{
		Resolution bestRes = resolutions[0];
		
		foreach( var res in resolutions )
		{
			// An entry replaces the pick when it is no larger in both dimensions. For example,
			// 1280x1024, 1920x1080, 1024x768 yields 1024x768.
			if( res.height <= bestRes.height && res.width <= bestRes.width )
				bestRes = res;
		}
		
		return bestRes;
	}
	
	void Update()
	{
		// The editor builds never sync the fullscreen state.
		if( ConfigSwitcher.IsUnityEditor || ConfigSwitcher.IsLevelEditor)
			return;
		
		if( lastFullscreen != Screen.fullScreen )
		{
			lastFullscreen = Screen.fullScreen;

			SaveGameGlobals.Instance.Fullscreen = lastFullscreen;
			SaveGameGlobals.Instance.Save();
			
			ConfigSwitcher.FullScreenStrategyType strat = Screen.fullScreen ? ConfigSwitcher.FullScreenStrategyType.CENTER_BY_FULLSCREEN : ConfigSwitcher.FullScreenStrategyType.WINDOWED;
			
			SetFullscreenStrategy( strat );
		}
	}
}
