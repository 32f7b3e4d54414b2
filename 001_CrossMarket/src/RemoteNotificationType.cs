/*
 * Bit flags combinable with OR; for example, Badge|Sound equals 3.
 */
using System;

[Flags]
public enum RemoteNotificationType
{
	None = 0,
	Badge = 1,
	Sound = 2,
	Alert = 4,
}
