/*
 * Serializable end-point mode with three choices: AUTO, AUTOCLOSED or EXPLICIT, numbered 0 to 2.
 */
using System;

[Serializable]
public enum eEndPointsMode
{
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}
