using System;
#if ! (NETFX_CORE ||PLATFORM_SUPPORTS_MONO)
using Hashtable = System.Collections.Hashtable;
#endif
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
// for tests
#pragma warning disable 219, 414

public static class iOSUtils
{
	public static string GetBundleIdentifier()
	{
		return string.Empty;
	}

	// retinaスクリーンであっても、Screen.widthは解像度半分のものを返す
	// だからタテヨコ比で判定する方が一貫性がある
	public static bool isIpad
	{
		get {
			return Screen.width *4 == Screen.height*3 || Screen.width *3 == Screen.height*4;
		}
	}

	public static string ReviewURL()
	{
        return ReviewURL(ConfigSwitcher.BuildConfig.AppleAppID);
	}

	public static string ReviewURL(int appID)
	{
		if (isIpad) {
			return "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=APP_ID".Replace("APP_ID",appID.ToString());
		} else {
			return "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APP_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software".Replace("APP_ID",appID.ToString());
		}
	}
}
