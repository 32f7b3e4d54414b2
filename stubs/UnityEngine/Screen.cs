// Stand-in for the Unity engine: Screen (no real display; values kept so the code reads them back, settable by the host).
namespace UnityEngine
{
	public static class Screen
	{
		private static Resolution sDesktop = new Resolution { width = 1024, height = 768, refreshRate = 60 };

		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static bool fullScreen { get; set; }
		public static float dpi { get; } = 96f;

		// The desktop mode while windowed, the current mode in full screen.
		public static Resolution currentResolution
		{
			get { return fullScreen ? new Resolution { width = width, height = height, refreshRate = sDesktop.refreshRate } : sDesktop; }
		}

		// Full-screen modes the display offers: only the desktop mode.
		public static Resolution[] resolutions { get { return new[] { sDesktop }; } }

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
