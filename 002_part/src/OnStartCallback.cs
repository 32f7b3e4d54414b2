/*
 * Same shape as OnEndCallback: a void method taking one GameObject target.
 */
using UnityEngine;

public delegate void OnStartCallback( GameObject target );
