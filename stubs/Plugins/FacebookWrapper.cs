// Stand-in for the project's Facebook wrapper over the native Facebook SDK, which cannot be had here:
// it logs what it is asked and never has a valid session, so no post is ever made.
using System.Collections.Generic;
using UnityEngine;

public static class FacebookWrapper
{
	public static void Init(string appId)
	{
		Debug.Log("FacebookWrapper.Init: " + appId);
	}

	public static void LoginWithRequestedPermissions(string[] permissions)
	{
		Debug.Log("FacebookWrapper.LoginWithRequestedPermissions: " + string.Join(",", permissions) + " (no Facebook here, not signed in)");
	}

	public static void Logout()
	{
		Debug.Log("FacebookWrapper.Logout");
	}

	public static bool IsSessionValid()
	{
		return false;
	}

	public static string GetSessionToken()
	{
		return string.Empty;
	}

	public static void GraphRequest(string path, string method, Dictionary<string, string> parameters)
	{
		Debug.Log("FacebookWrapper.GraphRequest: " + method + " " + path + " (no session, not sent)");
	}
}
