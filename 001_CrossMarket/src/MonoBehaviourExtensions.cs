/*
 * Lets any MonoBehaviour run an action after a delay in seconds, by starting a waiting coroutine
 * on that behaviour.
 */
using UnityEngine;
using System.Collections;
using System;

public static class MonoBehaviourExtensions {
	
	private static IEnumerator PostPoneCoroutine( Action action, float delay ) {
		yield return new WaitForSeconds( delay );
		action();
	}
	
	public static void DelayedAction( this MonoBehaviour sender, Action action, float delay ) {
		sender.StartCoroutine( PostPoneCoroutine( action, delay ) );
	}
		
}
