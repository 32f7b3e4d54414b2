/*
 * Serializable wrap mode, ONCE at 0 or LOOP at 1, so ONCE is the default value.
 */
using System;

[Serializable]
public enum eWrapMode
{
	ONCE,
	LOOP
}
