/*
 * Indexes cheat buttons 0 to 6; Count, equal to 7, gives how many there are.
 */
using UnityEngine;

public enum CheatButtonsItem
{
	PassGold		= 0,
	PassSilver		= 1,
	PassBronze		= 2,
	PassOK			= 3,
	IncrementTime	= 4,
	DecrementTime	= 5,
	MaxResources	= 6,
	
	Count
}
