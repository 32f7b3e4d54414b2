/*
 * Switches the screen to auto-rotation and sets which of the four orientations it may rotate to.
 */
using UnityEngine;

public static class AutoRotateUtils {
	public static void ConfigureAutorotate(bool autorotateToLandscapeLeft, bool autorotateToLandscapeRight, bool autorotateToPortrait, bool autorotateToPortraitUpsideDown) {
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = autorotateToLandscapeLeft;
		Screen.autorotateToLandscapeRight = autorotateToLandscapeRight;
		Screen.autorotateToPortrait = autorotateToPortrait;
		Screen.autorotateToPortraitUpsideDown = autorotateToPortraitUpsideDown;
	}

	/// <summary>
	/// Allows both landscape orientations and blocks both portrait ones.
	/// </summary>
	public static void ConfigureLandscapeAutorotate() {
		ConfigureAutorotate(true, true, false, false);
	}
}
