using UnityEngine;
using System.Collections;

public class StartingResourcesState : LevelDesigner.ILevelDesignerState
{
	public StartingResourcesState()
	{
	}

	/// <summary>
	/// Holds each field as its edited text, keyed by name; Update converts these strings back into
	/// the level's integer values every frame.
	/// </summary>
	Hashtable mResTable = new Hashtable();

	/// <summary>
	/// Update logic
	/// </summary>
	public void Update(LevelDesigner ld)
	{
		// Convert.ToInt32 throws on a non-numeric string, so every key must be filled by
		// EnterState before Update runs.
		ld.mGold		= System.Convert.ToInt32(mResTable["Gold"]);
		ld.mStones		= System.Convert.ToInt32(mResTable["Stones"]);
		ld.mJoy			= System.Convert.ToInt32(mResTable["Joy"]);
		ld.mBuilders	= System.Convert.ToInt32(mResTable["Builders"]);
		ld.mPriests		= System.Convert.ToInt32(mResTable["Priests"]);

		ld.mTime				= System.Convert.ToInt32(mResTable["LevelTimeInSecond"]);
		ld.mTimeBest			= System.Convert.ToInt32(mResTable["LevelTimeInSecondBest"]);
		ld.mTimeMiddle			= System.Convert.ToInt32(mResTable["LevelTimeInSecondMiddle"]);
		ld.mTimerSoundThreshold = System.Convert.ToInt32(mResTable["TimerSoundThreshold"]);

		ld.mFoodEgg				= System.Convert.ToInt32(mResTable["FoodEgg"]);
		ld.mRockEgg				= System.Convert.ToInt32(mResTable["RockEgg"]);
		ld.mFastUnkownEgg		= System.Convert.ToInt32(mResTable["FastUnknownEgg"]);
		ld.mSlowUnknownEgg		= System.Convert.ToInt32(mResTable["SlowUnknownEgg"]);
	}

	/// <summary>
	/// All code related to drawing the starting resources
	/// </summary>
	public void DrawGUI(LevelDesigner ld)
	{
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20f, ld.DockingPoint.y + 105f, 250f, 550f));
		{
			BldldResourceGUI("Gold");
			BldldResourceGUI("Stones");
			BldldResourceGUI("Joy");
			BldldResourceGUI("Builders");
			BldldResourceGUI("Priests");
			BldldResourceGUI("LevelTimeInSecond");
			BldldResourceGUI("LevelTimeInSecondBest");
			BldldResourceGUI("LevelTimeInSecondMiddle");
			BldldResourceGUI("TimerSoundThreshold");
			BldldResourceGUI("FoodEgg");
			BldldResourceGUI("RockEgg");
			BldldResourceGUI("FastUnknownEgg");
			BldldResourceGUI("SlowUnknownEgg");
		}
		GUILayout.EndArea();
	}

	void BldldResourceGUI(string key)
	{
		GUILayout.BeginHorizontal();
		{
			GUILayout.Label(key + ": ");
			// Stripping before and after the text field means the table only ever holds digits,
			// both for display and for conversion in Update.
			mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
			mResTable[key] = GUILayout.TextField(mResTable[key] as string);
			mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Seeds the table from the level's current values so the fields begin with the saved settings.
	/// </summary>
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
