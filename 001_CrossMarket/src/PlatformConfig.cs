/*
 * Works out the current platform, which can be set for simulation and defaults to PC, and groups
 * platforms into iPhone and PC/Mac families. Scales the 2D GUI from a 1024x768 reference to the
 * screen. The width/height ratio is clamped to 1.25–1.6 and divided by 4/3. The result shrinks the
 * view's width below 4:3 and its height above 4:3. Inside the fixed 960–1024 by 640–768 window,
 * the GUI instead scales by the pixel size directly.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlatformConfig
{
	public enum PlatformRatio
	{
		_4_3,
		_3_2,
	}

	public const int PixelPerfectMinW	= 960;
	public const int PixelPerfectMaxW	= 1024;
	public const int PixelPerfectMinH	= 640;
	public const int PixelPerfectMaxH	= 768;

	private const float RatioMin		= 1.25f;
	private const float RatioMax		= 1.6f;
	private const float ReferenceRatioMin	= 1.3333334f;
	private const float ReferenceRatioMax	= 1.5f;

	public static bool SimulateIPhoneGUI = false;

	private static Platform mCurrentSimulatePlatform = Platform.PC;
	public static void SimulatePlatformSpecificConfig(Platform platformToSimulate) {
		mCurrentSimulatePlatform = platformToSimulate;
	}

	/// <summary>
	/// Both branches return the simulated value, so this is PC until SimulatePlatformSpecificConfig
	/// sets another platform.
	/// </summary>
	public static Platform CurrentPlatform {
		get {
			if (mCurrentSimulatePlatform != Platform.PC) {
				return mCurrentSimulatePlatform;
			}
			return Platform.PC;
		}
	}

	#region Resolution Related
	public static float RealRatio {
		get {
			return (float)Screen.width / Screen.height;
		}
	}

	public static bool IsPixelPerfect {
		get {
			return Screen.width >= PixelPerfectMinW && Screen.width <= PixelPerfectMaxW && Screen.height >= PixelPerfectMinH && Screen.height <= PixelPerfectMaxH;
		}
	}

	public static float Ratio {
		get {
			// A very wide screen like 2.0 counts as 1.6, and a 1.2 screen counts as 1.25.
			return Mathf.Clamp(RealRatio, RatioMin, RatioMax);
		}
	}

	/// <summary>
	/// At 1920x1080 the ratio clamps to 1.6, giving 1.6 / 1.3333 = 1.2; a 4:3 screen gives 1.
	/// </summary>
	public static float RatioScale {
		get {
			return Ratio / ReferenceRatioMin;
		}
	}

	public static float RatioScaleW {
		get {
			// Outside the pixel-perfect range only narrower-than-4:3 screens shrink the width. At
			// 1280x1024, Ratio 1.25 gives 0.9375, so ViewW is 960.
			return IsPixelPerfect ? Screen.width / (float)PlatformConfig.PixelPerfectMaxW : Mathf.Min( 1, RatioScale) ;
		}
	}
	
	public static float RatioScaleH {
		get {
			// Only wider-than-4:3 screens shrink the height. At 1920x1080 this is 1 / 1.2 =
			// 0.8333, so ViewH is 640.
			return IsPixelPerfect ? Screen.height / (float)PlatformConfig.PixelPerfectMaxH : 1 / Mathf.Max( 1, RatioScale);
		}
	}

	public static float ViewW {
		get {
			return PlatformConfig.PixelPerfectMaxW * RatioScaleW;
		}
	}
	
	public static float ViewH {
		get {
			return PlatformConfig.PixelPerfectMaxH * RatioScaleH;
		}
	}

	public static float RatioScaleOffsetW {
		get {
			// Maps the 64-pixel width shrink from 1024 to 960 onto 0 to 1. At 1280x1024 this gives
			// (960 - 1024) / -64 = 1.
			return (ViewW - PixelPerfectMaxW) / (-64f);
		}
	}
	
	public static float RatioScaleOffsetH {
		get {
			// Maps the 128-pixel height shrink from 768 to 640 onto 0 to 1. At 1920x1080 this
			// gives (640 - 768) / -128 = 1.
			return (ViewH - PixelPerfectMaxH) / (-128f);
		}

	}

	/// <summary>
	/// Layer scale & offset for 2D GUI
	/// </summary>
	public static Vector3 RatioScaleOffset {
		get {
			// The level editor uses the fixed offset (1,1) when simulating the iPhone GUI and
			// (0,0) otherwise, and ignores screen size.
			return ConfigSwitcher.IsLevelEditor ?
				(SimulateIPhoneGUI ? new Vector3(1, 1, 1) : new Vector3(0, 0, 1)) :
				new Vector3(RatioScaleOffsetW, RatioScaleOffsetH, 1);
		}
	}

	#endregion

	public static PlatformRatio RatioEnum {
		get {
			switch (CurrentPlatform) {
			case Platform.iPhone_LD:
			case Platform.iPhone_HD:
				return PlatformRatio._3_2;
				
			default:
				return PlatformRatio._4_3;
			}
		}
	}

	/// <summary>
	/// For controller judgment
	/// </summary>
	public static bool IsiPhoneiPod {
		get {
			switch(CurrentPlatform)
			{
			case Platform.iPhone_LD:
			case Platform.iPhone_HD:
				return true;

			default:
				return false;
			}
		}
	}

	#region Resolution
	/// <summary>
	/// Every platform except iPhone_LD counts as high definition, PC included.
	/// </summary>
	public static bool IsHiDef { get { return CurrentPlatform != Platform.iPhone_LD; } }
	#endregion


	#region PC and Mac
	public static bool IsPCMac {
		get {
			switch (CurrentPlatform) {
			case Platform.PC:
			case Platform.WindowsTool:
			case Platform.Mac:
			case Platform.Web :
				return true;
			
			default:
				return false;
			}
		}
	}

	/// <summary>
	/// For resolution judgment, if it returns false which means there are black areas in the rendering
	/// </summary>
	public static bool IsNativeResolution {
		get {
			// Platforms outside the PC/Mac family, and windowed mode, are always treated as
			// native.
			if (!IsPCMac) {
				return true;
			}
				
			if (!Screen.fullScreen) {
				return true;
			}

			// Fullscreen counts as native only when one screen side matches the 1024x768 reference
			// exactly.
			return Screen.width == PlatformConfig.PixelPerfectMaxW || Screen.height == PlatformConfig.PixelPerfectMaxH;
		}
	}
	#endregion

	public static IEnumerable<string> AssetPrefix {
		get {
			// The asset prefixes are the folder list looked up for the current platform.
			return ResourceRootFolders.Folders[CurrentPlatform];
		}
	}

	public static bool KeepUnusedTextures {
		get {
			return true;
		}
	}

	public static bool UseAdditiveLoader
	{
		get
		{
			return true;
		}

	}

}
