// Stand-in for the Unity engine: SystemInfo read from the machine running the program.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string sId;

		// Stable per machine and user: a hash of the machine and user names, hex like Unity's.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sId == null)
				{
					byte[] h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					sId = Convert.ToHexString(h).ToLowerInvariant();
				}
				return sId;
			}
		}

		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " PC"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 2.1 [stand-in, renders nothing]"; } }
	}
}
