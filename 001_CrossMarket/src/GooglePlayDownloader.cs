using UnityEngine;
using System;

/// <summary>
/// Every method throws PlatformNotSupportedException, so callers must guard or catch on every
/// platform.
/// </summary>
public class GooglePlayDownloader {
	public static string GetExpansionFilePath() {
		throw new PlatformNotSupportedException();
	}
	
	public static string GetMainOBBPath(string expansionFilePath) {
		throw new PlatformNotSupportedException();
	}
	
	// stubbed so that it doesn't complain on iphone
	public static void FetchOBB() {
		throw new PlatformNotSupportedException();
	}
}
