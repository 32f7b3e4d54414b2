// Stand-in for the Flurry analytics binding: logs the events it is given, sends nothing.
using System.Collections;
using UnityEngine;

public static class FlurryLibBinding
{
	public static void Init()
	{
		Debug.Log("FlurryLibBinding.Init");
	}

	public static void LogEvent(string eventName)
	{
		Debug.Log("FlurryLibBinding.LogEvent: " + eventName);
	}

	public static void LogEventWithParameters(string eventName, Hashtable parameters)
	{
		Debug.Log("FlurryLibBinding.LogEventWithParameters: " + eventName + " " + parameters.toJson());
	}
}
