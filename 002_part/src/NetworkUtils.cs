using UnityEngine;

public static class NetworkUtils 
{
	public static bool isNetworkAvailable()
	{
#if !UNITY_EDITOR
			return (Application.internetReachability != NetworkReachability.NotReachable);
#else
			return false;
#endif
	}
}
