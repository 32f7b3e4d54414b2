/*
 * Egg kinds 0 to 3, then EggTypeCount (4) as their number and None at 5, so the default value is
 * FoodEgg.
 */
using UnityEngine;

public enum EggType {
	FoodEgg,
	StoneEgg,
	FastUnknownEgg,
	SlowUnknownEgg,
	EggTypeCount,
	None
}
