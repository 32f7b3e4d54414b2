// Stand-in for the Unity engine: Time, driven by EngineHost.Step (one frame = EngineHost.FrameTime unscaled seconds).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)EngineHost.sTime; } }
		public static float deltaTime { get { return EngineHost.FrameTime * timeScale; } }
		public static float realtimeSinceStartup { get { return (float)EngineHost.sRealTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}
}
