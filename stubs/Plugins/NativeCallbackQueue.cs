// Stand-in for the native plugins' way back into the game (UnitySendMessage): the plugin stand-ins post
// their answers here and they are delivered on a later frame, as a device store or service would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeCallbackQueue : MonoBehaviour
{
	private static NativeCallbackQueue sInstance;
	private static readonly List<Action> sPending = new List<Action>();

	public static void Post(Action callback)
	{
		if (sInstance == null)
		{
			// A missing (or destroyed, e.g. by an engine reset) carrier drops what it still held.
			sPending.Clear();
			GameObject go = new GameObject(typeof(NativeCallbackQueue).ToString());
			DontDestroyOnLoad(go);
			sInstance = go.AddComponent<NativeCallbackQueue>();
		}
		sPending.Add(callback);
	}

	private void Update()
	{
		Action[] due = sPending.ToArray();
		sPending.Clear();
		foreach (Action callback in due)
			callback();
	}
}
