// Stand-in for the native orientation binding: the window's shape gives the orientation (wider than tall is landscape).
using UnityEngine;

public static class OrientationBinding
{
	public static DeviceOrientation applicationOrientation
	{
		get { return Screen.width >= Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait; }
	}
}
