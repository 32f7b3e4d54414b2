/*
 * Indexes pause menu buttons 0 to 3; Count, equal to 4, gives their number.
 */
using UnityEngine;

public enum PauseButtonItem
{
	Resume		= 0,
	Restart		= 1,
	World_Map	= 2,
	Main_Menu	= 3,
	
	Count
}
