/*
 * Delegate type for a method taking one GameObject target and returning nothing.
 */
using UnityEngine;

public delegate void OnEndCallback( GameObject target );
