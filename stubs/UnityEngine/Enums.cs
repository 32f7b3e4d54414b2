// Stand-in for the Unity engine: plain enums the project names (values as in Unity).
namespace UnityEngine
{
	/// <summary>
	/// Unity's members in the gaps are absent here; casting their numbers gives unnamed values.
	/// </summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, French = 14 }
	public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft = 3, MiddleCenter }
	public enum TextAlignment { Left, Center, Right }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum PrimitiveType { Cube = 3 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
	public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }
	public enum DeviceOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight }
	public enum ThreadPriority { High = 4 }
	public enum TouchPhase { Began, Moved, Ended = 3 }
}
