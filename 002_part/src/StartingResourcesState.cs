/*
 * Edits the level's starting resources, time limits and egg counts as text. EnterState copies each
 * integer from the designer into mResTable as a string, DrawGUI shows one text field per key, and
 * Update parses every key back into the designer each frame. All three methods use the same key
 * strings, so a key added to one must be added to the others.
 */
using UnityEngine;
using System.Collections;

public class StartingResourcesState : LevelDesigner.ILevelDesignerState
{
	public StartingResourcesState()
	{
	}

	/// <summary>
	/// Maps each field name to its current text; the values are strings and are read back with as
	/// string.
	/// </summary>
	Hashtable mResTable = new Hashtable();

	/// <summary>
	/// Update logic
	/// </summary>
	public void Update(LevelDesigner ld)
	{
		// A field that is empty or does not fit in an int keeps the level's current value,
		// so every key should be filled by EnterState before Update runs.
		ld.mGold		= ToIntOr("Gold", ld.mGold);
		ld.mStones		= ToIntOr("Stones", ld.mStones);
		ld.mJoy			= ToIntOr("Joy", ld.mJoy);
		ld.mBuilders	= ToIntOr("Builders", ld.mBuilders);
		ld.mPriests		= ToIntOr("Priests", ld.mPriests);

		ld.mTime				= ToIntOr("LevelTimeInSecond", ld.mTime);
		ld.mTimeBest			= ToIntOr("LevelTimeInSecondBest", ld.mTimeBest);
		ld.mTimeMiddle			= ToIntOr("LevelTimeInSecondMiddle", ld.mTimeMiddle);
		ld.mTimerSoundThreshold = ToIntOr("TimerSoundThreshold", ld.mTimerSoundThreshold);

		ld.mFoodEgg				= ToIntOr("FoodEgg", ld.mFoodEgg);
		ld.mRockEgg				= ToIntOr("RockEgg", ld.mRockEgg);
		ld.mFastUnkownEgg		= ToIntOr("FastUnknownEgg", ld.mFastUnkownEgg);
		ld.mSlowUnknownEgg		= ToIntOr("SlowUnknownEgg", ld.mSlowUnknownEgg);
	}

	private int ToIntOr(string key, int current)
	{
		int value;
		// A missing key gives null through as, and TryParse fails on null, so the current value is
		// kept; for example, mGold 120 stays 120 while the Gold text cannot be parsed.
		return int.TryParse(mResTable[key] as string, out value) ? value : current;
	}

	/// <summary>
	/// All code related to drawing the starting resources
	/// </summary>
	public void DrawGUI(LevelDesigner ld)
	{
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20f, ld.DockingPoint.y + 105f, 250f, 550f));
		{
			BuildResourceGUI("Gold");
			BuildResourceGUI("Stones");
			BuildResourceGUI("Joy");
			BuildResourceGUI("Builders");
			BuildResourceGUI("Priests");
			BuildResourceGUI("LevelTimeInSecond");
			BuildResourceGUI("LevelTimeInSecondBest");
			BuildResourceGUI("LevelTimeInSecondMiddle");
			BuildResourceGUI("TimerSoundThreshold");
			BuildResourceGUI("FoodEgg");
			BuildResourceGUI("RockEgg");
			BuildResourceGUI("FastUnknownEgg");
			BuildResourceGUI("SlowUnknownEgg");
		}
		GUILayout.EndArea();
	}

	void BuildResourceGUI(string key)
	{
		GUILayout.BeginHorizontal();
		{
			GUILayout.Label(key + ": ");
			// The text is filtered both before it is drawn and after it is edited, so the
			// displayed string and the stored string both pass through ClearNonNumericInString
			// before Update parses them.
			mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
			mResTable[key] = GUILayout.TextField(mResTable[key] as string);
			mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
		}
		GUILayout.EndHorizontal();
	}

	public void EnterState(LevelDesigner ld)
	{
		mResTable["Gold"]		= ld.mGold.ToString();
		mResTable["Stones"]		= ld.mStones.ToString();
		mResTable["Joy"]		= ld.mJoy.ToString();
		mResTable["Builders"]	= ld.mBuilders.ToString();
		mResTable["Priests"]	= ld.mPriests.ToString();

		mResTable["LevelTimeInSecond"]			= ld.mTime.ToString();
		mResTable["LevelTimeInSecondBest"]		= ld.mTimeBest.ToString();
		mResTable["LevelTimeInSecondMiddle"]	= ld.mTimeMiddle.ToString();
		mResTable["TimerSoundThreshold"]		= ld.mTimerSoundThreshold.ToString();

		mResTable["FoodEgg"]				= ld.mFoodEgg.ToString();
		mResTable["RockEgg"]				= ld.mRockEgg.ToString();
		mResTable["FastUnknownEgg"]			= ld.mFastUnkownEgg.ToString();
		mResTable["SlowUnknownEgg"]			= ld.mSlowUnknownEgg.ToString();
	}

	public void LeaveState(LevelDesigner ld)
	{
	}
}
