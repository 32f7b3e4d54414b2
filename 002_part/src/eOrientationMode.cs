/*
 * Serializable orientation mode with two choices, NODE at 0 and TANGENT at 1.
 */
using System;

[Serializable]
public enum eOrientationMode
{
	NODE,
	TANGENT
}
