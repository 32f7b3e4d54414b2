using UnityEngine;

/// <summary>
/// Fits the camera viewport to the display mode and reapplies it whenever fullscreen or the window
/// size changes.
/// </summary>
public class CameraDisplayMapper : MonoBehaviour
{
	// Sometimes the value for Screen.currentResolution gets changed before the
	//  monobehaviors for cameras get started.  So we manually cache it and use the
	//  cached value for center scaling.
	private static Resolution defaultRes;
	
	// Remember the state of fullscreen and the screen width last frame, to see if
	//  either has changed this frame.
	private bool lastFullscreen;
	private int lastWidth;
	private int lastHeight;

	private void Awake()
	{
		// Static and shared: each instance's Awake overwrites it, so the latest one wins.
		defaultRes = Screen.currentResolution;
	}
	
	private void Start()
	{
		// In the editor no strategy is applied at start.
		if (ConfigSwitcher.IsUnityEditor)
		{
			return;
		}
		this.lastFullscreen = SaveGameGlobals.Instance.Fullscreen;
		this.lastWidth = Screen.width;
		this.lastHeight = Screen.height;
		this.SetFullscreenStrategy( Screen.fullScreen ? ConfigSwitcher.FullScreenStrategyType.Center : ConfigSwitcher.FullScreenStrategyType.Windowed );
	}
	
	public void SetFullscreenStrategy(ConfigSwitcher.FullScreenStrategyType strategy)
	{
		switch (strategy)
		{
		case ConfigSwitcher.FullScreenStrategyType.Windowed:
			SetWindowed();
			break;
		case ConfigSwitcher.FullScreenStrategyType.Center:
			SetFullScreenCenter();
			break;
		case ConfigSwitcher.FullScreenStrategyType.ChangeResolution:
			SetChangeResolution();
			break;
		case ConfigSwitcher.FullScreenStrategyType.Stretch:
			SetStretch();
			break;
		}
	}
	
	private void SetWindowed()
	{
		camera.rect = new Rect(0f, 0f, 1f, 1f);
	}

	private void SetFullScreenCenter()
	{
		Resolution screen = defaultRes;
		int width = 1024;
		int height = 768;

		camera.pixelRect = new Rect((screen.width - width) / 2, (screen.height - height) / 2, width, height);
	}
	
	private void SetChangeResolution()
	{
		Resolution screen = Screen.currentResolution;
		int width = 1024;
		int height = 768;
		// Centers a 1024x768 pixel viewport; on 1920x1080 that is x 448, y 156.
		camera.pixelRect = new Rect((screen.width - width) / 2, (screen.height - height) / 2, width, height);
	}
	
	/// <summary>
	/// Largest 4:3 viewport that fits the cached resolution, centered.
	/// </summary>
	private void SetStretch()
	{
		Resolution screen = defaultRes;
		int width = 1024;
		int height = 768;
		float aspectr = (float)screen.width/screen.height;
		float aspecto = (float)width/height;
		float skewAspect = aspectr / aspecto;
		// E.g. 1920x1080 gives skew 1.33 > 1, so 1440x1080 at x 240; 1280x1024 gives skew 0.94, so
		// 1280x960 at y 32.
		if(skewAspect > 1) {
			//stretch the width 
			width = (int)(screen.height * aspecto) ;
			height = screen.height;
		} else {
			//stretch the height
			height = (int)(screen.width / aspecto);
			width = screen.width;
		}
		
		camera.pixelRect = new Rect((screen.width - width) / 2, (screen.height - height) / 2, width, height);
	}
	
	private void Update()
	{
		// Test to see if the window size has changed
		if (this.lastFullscreen != Screen.fullScreen || this.lastWidth != Screen.width || this.lastHeight != Screen.height )
		{
			// Remembered values update before the editor check, so each change fires only once.
			lastFullscreen = Screen.fullScreen;
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			if (ConfigSwitcher.IsUnityEditor)
			{
				// windows size doesn't change in Editor
				return;
			}
			// The screen has gone to window mode, or has changed size in window mode
			ConfigSwitcher.FullScreenStrategyType strategy = Screen.fullScreen ?
			    ConfigSwitcher.FullScreenStrategyType.Center : ConfigSwitcher.FullScreenStrategyType.Windowed;
			// Only Windowed and Center are picked automatically; the other strategies need an
			// explicit call.
			this.SetFullscreenStrategy(strategy);
		}
	}
	
}
