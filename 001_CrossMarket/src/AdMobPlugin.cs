using UnityEngine;

/// <summary>
/// Values are explicit and start at 0, so they keep their meaning if cast to or from int;
/// renumbering changes what a stored or passed int selects.
/// </summary>
public enum AdMobAndroidAd {
	phone320x50		= 0,	// Standard Phone Banner
	tablet300x250	= 1,	// IAB Medium Rectangle
	tablet468x60	= 2,	// IAB Full-Size Banner
	tablet728x90	= 3		// IAB Leaderboard
}

/// <summary>
/// Values are implicit from 0 in declaration order, so inserting or reordering members shifts every
/// later value.
/// </summary>
public enum AdMobBannerType {
    iPhone_320x50,      // Standard 320x50 iPhone banner
    iPad_728x90,        // 728x90 iPad banner
    iPad_468x60,        // 468x60 iPad banner
    iPad_320x250        // 320x250 iPad medium rectangle banner
}
