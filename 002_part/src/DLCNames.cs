using UnityEngine;

/// <summary>
/// Indices into SaveGameGlobals.DLCPurchased. BonusLevels is the content past the free levels of
/// the first episode (save index 0), which the "full game" coupon unlocks.
/// </summary>
public enum DLCNames
{
	BonusLevels = 0,
}
