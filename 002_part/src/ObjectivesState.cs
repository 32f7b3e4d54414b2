/*
 * Edits the level's objective list inside the level designer's immediate-mode GUI. EnterState
 * wraps every entry of ld.mObjectiveList in an ObjectiveItem, building a local list in the same
 * order. The New, MoveUp, MoveDown and Delete buttons then change both lists in step, so an index
 * in one matches the other. DrawGUI shows the wrapped list as a selectable column and, while an
 * item is selected, a scrolling panel of fields for that objective, writing each edited value
 * straight back into it. The selection and two scroll positions persist between frames in fields.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Displaying and managing of objectives
/// </summary>
public class ObjectivesState : LevelDesigner.ILevelDesignerState
{
	/// <summary>
	/// Private variables
	/// </summary>
	object				mSelectedObjective				= null;
	/// <summary>
	/// Display wrappers kept in the same order as ld.mObjectiveList; MoveUp and MoveDown use one
	/// index for both lists, so any change to one must be mirrored in the other.
	/// </summary>
	List<ObjectiveItem>	mObjectiveList					= new List<ObjectiveItem>();
	/// <summary>
	/// Scroll position of the objective field panel; it must be kept across frames because
	/// GUILayout.BeginScrollView returns the new position rather than storing it.
	/// </summary>
	Vector2				mScrollBarPos					= new Vector2(0,0);
	/// <summary>
	/// Scroll position of the objective list column, kept across frames for the same reason.
	/// </summary>
	Vector2				mObjectiveScrollBarPos			= new Vector2(0,0);

	/////////////////////////////////////////////////

	/// <summary>
	/// Simple wrapper class around the readon part of the objectives class
	/// for this class it is used for displaying
	/// </summary>
	public class ObjectiveItem
	{
		/// <summary>
		/// The wrapped objective, the same entry held in ld.mObjectiveList, which the Delete and
		/// move buttons look up there through IndexOf and Remove.
		/// </summary>
		public Objective mObject;

		public ObjectiveItem(Objective o)
		{
			mObject = o;
		}

		public override string ToString()
		{
			// Returns the description so the item reads as its objective text; an objective
			// created by New shows "New" until its Desc field is edited.
			return mObject.Description;
		}
	};

	/////////////////////////////////////////////////
	/// <summary>
	/// Update logic
	/// </summary>
	public void Update(LevelDesigner ld)
	{
	}

	/// <summary>
	/// Appends a fresh objective to the end of both lists and selects it, so the field panel below
	/// opens on it in the same frame.
	/// </summary>
	void	NewObjectiveButton(LevelDesigner ld)
	{
		if(GUILayout.Button("New"))
		{
			// Create new element and add it to objective list to display
			Objective o = new Objective();
			o.Description = "New";
			ld.mObjectiveList.Add(o);

			ObjectiveItem item = new ObjectiveItem(o);
			mObjectiveList.Add(item);
			mSelectedObjective = item;
		}
	}
	void	MoveUpObjectiveButton(LevelDesigner ld)
	{
		// The && short-circuits, so the button is not even drawn while nothing is selected.
		if((mSelectedObjective != null) && (GUILayout.Button("MoveUp")))
		{
			ObjectiveItem	item = (ObjectiveItem)mSelectedObjective;
			Objective o	= item.mObject;

			// The target index is taken before removal, so reinserting at one less puts the item
			// before its predecessor: for [A,B,C] with C selected, id is 1, removing C gives
			// [A,B], inserting gives [A,C,B]. The top item gives -1, clamped to 0, and goes back
			// where it was.
			int id = ld.mObjectiveList.IndexOf(o) -1;
			if(id < 0) id=0;

			ld.mObjectiveList.Remove(o);
			ld.mObjectiveList.Insert(id, o);

			// The same index is used for the wrappers, which holds only while both lists share one
			// order.
			mObjectiveList.Remove(item);
			mObjectiveList.Insert(id, item);
		}
	}
	void	MoveDownObjectiveButton(LevelDesigner ld)
	{
		if((mSelectedObjective != null) && (GUILayout.Button("MoveDown")))
		{
			ObjectiveItem	item = (ObjectiveItem)mSelectedObjective;
			Objective o	= item.mObject;

			// Removal shortens the list by one, so inserting at index+1 lands after the old next
			// item: [A,B,C] with B selected gives id 2, [A,C] after removal, then [A,C,B]. For the
			// last item id equals Count and is pulled back to Count-1, which after removal is the
			// end, so it stays last.
			int id = ld.mObjectiveList.IndexOf(o) +1;
			if(id == ld.mObjectiveList.Count) id--;

			ld.mObjectiveList.Remove(o);
			ld.mObjectiveList.Insert(id, o);

			mObjectiveList.Remove(item);
			mObjectiveList.Insert(id, item);
		}
	}
	void	DeleteObjectiveButton(LevelDesigner ld)
	{
		// Only drawn with a selection; clearing mSelectedObjective afterwards stops the field
		// panel from being drawn for the removed objective.
		if((mSelectedObjective != null) && (GUILayout.Button("Delete")))
		{
			ld.mObjectiveList.Remove(((ObjectiveItem)mSelectedObjective).mObject);

			mObjectiveList.Remove((ObjectiveItem)mSelectedObjective);
			mSelectedObjective	= null;
		}
	}

	/// <summary>
	/// All code related to drawing the objectives
	/// </summary>
	public void DrawGUI(LevelDesigner ld)
	{
		// Objective container
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x, ld.DockingPoint.y + 140f, 125f, 600f));
		{
			// Each BeginScrollView here is paired with the EndScrollView below it, and the area
			// with EndArea; the pairs must stay nested in this order.
			mObjectiveScrollBarPos = GUILayout.BeginScrollView(
					mObjectiveScrollBarPos, false, true,
					GUILayout.Width(125f), GUILayout.Height(200f));
			{
				// The list widget's return value replaces the selection every frame, so choosing
				// another entry changes which objective the panel below edits.
				mSelectedObjective = SelectList.CreateSelectList(mObjectiveList, mSelectedObjective, SelectList.RegStyle, SelectList.SelectedStyle);
			}
			GUILayout.EndScrollView();

			// The buttons run after the list inside the same 125-wide area, so a selection made in
			// this frame already shows the move and delete buttons.
			NewObjectiveButton(ld);
			MoveUpObjectiveButton(ld);
			MoveDownObjectiveButton(ld);
			DeleteObjectiveButton(ld);
		}
		GUILayout.EndArea();

		// Objective content
		if(mSelectedObjective != null)
		{
			// The field panel starts 125 to the right of the docking point, next to the list
			// column.
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x+125f, ld.DockingPoint.y + 80f, 200f, 700f));
			{
				// Objective must be a reference type, since EnterState casts to it with as, so the
				// assignments below change the objective held in ld.mObjectiveList directly.
				Objective o = ((ObjectiveItem)mSelectedObjective).mObject;
				mScrollBarPos = GUILayout.BeginScrollView(
						mScrollBarPos, false, true,
						GUILayout.Width(200f), GUILayout.Height(580f));
				{
					// Each line below both draws a field and stores what it returns, so edits take
					// effect on the objective as they are typed.
					o.Description					= GuiUtils.BuildTextLabelPair("Desc", o.Description);

					// Resource
					o.RequiredGold					= BuildTextLabelPairPinkIfNotZero("Gold", "RequiredGold", o.RequiredGold);
					o.RequiredStone					= BuildTextLabelPairPinkIfNotZero("Stones", "RequiredStone", o.RequiredStone);
					o.RequiredJoy					= BuildTextLabelPairPinkIfNotZero("Joy", "RequiredJoy", o.RequiredJoy);

					// Builder
					o.RequiredBuilder				= BuildTextLabelPairPinkIfNotZero("Builders", "RequiredBuilder", o.RequiredBuilder);
					o.RequiredPriest				= BuildTextLabelPairPinkIfNotZero("Priests", "RequiredPriest", o.RequiredPriest);

					// Building
					o.RequiredMarket				= BuildTextLabelPairPinkIfNotZero("Market", "RequiredMarket", o.RequiredMarket);
					// RequiredPort gets no field and is set to 0 on every frame an objective is
					// shown, so whatever it held is replaced by 0.
					o.RequiredPort					= 0;
					o.RequiredSpecialBuilding		= BuildTextLabelPairPinkIfNotZero("Special Building", "RequiredPyramid", o.RequiredSpecialBuilding);
					o.RequiredQuarry				= BuildTextLabelPairPinkIfNotZero("Quarry", "RequiredQuarry", o.RequiredQuarry);
					o.RequiredBank					= BuildTextLabelPairPinkIfNotZero("bank", "Requiredbank", o.RequiredBank);

					// House
					o.RequiredHouseLevel1_0			= BuildTextLabelPairPinkIfNotZero("HouseLevel1_0", "RequiredHouseLevel1_0", o.RequiredHouseLevel1_0);
					o.RequiredHouseLevel1_1			= BuildTextLabelPairPinkIfNotZero("HouseLevel1_1", "RequiredHouseLevel1_1", o.RequiredHouseLevel1_1);
					o.RequiredHouseLevel1_2			= BuildTextLabelPairPinkIfNotZero("HouseLevel1_2", "RequiredHouseLevel1_2", o.RequiredHouseLevel1_2);
					o.RequiredHouseLevel1_3			= BuildTextLabelPairPinkIfNotZero("HouseLevel1_3", "RequiredHouseLevel1_3", o.RequiredHouseLevel1_3);
					o.RequiredHouseLevel2_0			= BuildTextLabelPairPinkIfNotZero("HouseLevel2_0", "RequiredHouseLevel2_0", o.RequiredHouseLevel2_0);
					o.RequiredHouseLevel2_1			= BuildTextLabelPairPinkIfNotZero("HouseLevel2_1", "RequiredHouseLevel2_1", o.RequiredHouseLevel2_1);
					o.RequiredHouseLevel2_2			= BuildTextLabelPairPinkIfNotZero("HouseLevel2_2", "RequiredHouseLevel2_2", o.RequiredHouseLevel2_2);
					o.RequiredHouseLevel2_3			= BuildTextLabelPairPinkIfNotZero("HouseLevel2_3", "RequiredHouseLevel2_3", o.RequiredHouseLevel2_3);
					o.RequiredHouseLevel3_0			= BuildTextLabelPairPinkIfNotZero("HouseLevel3_0", "RequiredHouseLevel3_0", o.RequiredHouseLevel3_0);
					o.RequiredHouseLevel3_1			= BuildTextLabelPairPinkIfNotZero("HouseLevel3_1", "RequiredHouseLevel3_1", o.RequiredHouseLevel3_1);
					o.RequiredHouseLevel3_2			= BuildTextLabelPairPinkIfNotZero("HouseLevel3_2", "RequiredHouseLevel3_2", o.RequiredHouseLevel3_2);
					o.RequiredHouseLevel3_3			= BuildTextLabelPairPinkIfNotZero("HouseLevel3_3", "RequiredHouseLevel3_3", o.RequiredHouseLevel3_3);
					o.RequiredHouseLevel4_0			= BuildTextLabelPairPinkIfNotZero("HouseLevel4_0", "RequiredHouseLevel4_0", o.RequiredHouseLevel4_0);
					o.RequiredHouseLevel4_1			= BuildTextLabelPairPinkIfNotZero("HouseLevel4_1", "RequiredHouseLevel4_1", o.RequiredHouseLevel4_1);
					o.RequiredHouseLevel4_2			= BuildTextLabelPairPinkIfNotZero("HouseLevel4_2", "RequiredHouseLevel4_2", o.RequiredHouseLevel4_2);
					o.RequiredHouseLevel4_3			= BuildTextLabelPairPinkIfNotZero("HouseLevel4_3", "RequiredHouseLevel4_3", o.RequiredHouseLevel4_3);

					// Embellish Tree
					o.RequiredEmbellish01			= BuildTextLabelPairPinkIfNotZero("Embellish01", "RequiredEmbellish01", o.RequiredEmbellish01);
					o.RequiredEmbellish02			= BuildTextLabelPairPinkIfNotZero("Embellish02", "RequiredEmbellish02", o.RequiredEmbellish02);
					o.RequiredEmbellish03			= BuildTextLabelPairPinkIfNotZero("Embellish03", "RequiredEmbellish03", o.RequiredEmbellish03);
					o.RequiredEmbellish04			= BuildTextLabelPairPinkIfNotZero("Embellish04", "RequiredEmbellish04", o.RequiredEmbellish04);
					o.RequiredEmbellish05			= BuildTextLabelPairPinkIfNotZero("Embellish05", "RequiredEmbellish05", o.RequiredEmbellish05);
					o.RequiredEmbellish06			= BuildTextLabelPairPinkIfNotZero("Embellish06", "RequiredEmbellish06", o.RequiredEmbellish06);

					// Big Tree
					o.RequiredFirstSpruceUp			= BuildTextLabelPairPinkIfNotZero("Mammoth", "RequiredMammoth", o.RequiredFirstSpruceUp);
					o.RequiredSecondSpruceUp		= BuildTextLabelPairPinkIfNotZero("Triceratops", "RequiredTriceratops", o.RequiredSecondSpruceUp);

					// Gate
					o.RequiredBridgesRepaired		= BuildTextLabelPairPinkIfNotZero("BridgeRepaired", "RequiredBridgeRepaired", o.RequiredBridgesRepaired);

					// Obstacle
					o.RequiredRockObstacle			= BuildTextLabelPairPinkIfNotZero("Rock Obstacle", "RequiredRockObstacle", o.RequiredRockObstacle);

					// Incubation
					o.RequiredCarnivorousPlant		= BuildTextLabelPairPinkIfNotZero("Carnivorous Plant", "RequiredCarnivorousPlant", o.RequiredCarnivorousPlant);
					o.RequiredFoodEgg				= BuildTextLabelPairPinkIfNotZero("Food Egg", "RequiredFoodEgg", o.RequiredFoodEgg);
					o.RequiredFastEgg				= BuildTextLabelPairPinkIfNotZero("Fast Egg", "RequiredFastEgg", o.RequiredFastEgg);
					o.RequiredSlowEgg				= BuildTextLabelPairPinkIfNotZero("Slow Egg", "RequiredSlowEgg", o.RequiredSlowEgg);
					o.RequiredStoneEgg				= BuildTextLabelPairPinkIfNotZero("Stone Egg", "RequiredStoneEgg", o.RequiredStoneEgg);

					// Treasure
					o.RequiredBeartrapPlant			= BuildTextLabelPairPinkIfNotZero("Treasure Plant", "RequiredTreasurePlant", o.RequiredBeartrapPlant);
					o.RequiredTreasure				= BuildTextLabelPairPinkIfNotZero("Treasure Plant", "RequiredTreasurePlant", o.RequiredTreasure);
					o.RequiredObjectBuilding		= BuildTextLabelPairPinkIfNotZero("Object building", "RequiredObjectBuilding", o.RequiredObjectBuilding);

					// Hidden Treasure
					o.RequiredHiddenTreasure		= BuildTextLabelPairPinkIfNotZero("Hidden Treasure", "RequiredHiddenTreasure", o.RequiredHiddenTreasure);

					// Saber Tooth
					o.RequiredSaberToothCleared		= BuildTextLabelPairPinkIfNotZero("Saber Tooth Cleared", "RequiredSaberToothCleared", o.RequiredSaberToothCleared);
					o.RequiredPortActivated			= BuildTextLabelPairPinkIfNotZero("Port Activated", "RequiredPortActivated", o.RequiredPortActivated);

					// Crocodile
					o.RequiredCrocodileCleared		= BuildTextLabelPairPinkIfNotZero("Crocodile Cleared", "RequiredCrocodileCleared", o.RequiredCrocodileCleared);

					// Saber Tooth Fed
					o.RequiredSaberToothFed			= BuildTextLabelPairPinkIfNotZero("Saber Tooth Fed", "RequiredSaberToothFed", o.RequiredSaberToothFed);

					// Market Deal
					o.RequiredMarketDeal			= BuildTextLabelPairPinkIfNotZero("Market Deal", "RequiredMarketDeal", o.RequiredMarketDeal);

					// Port Deal
					o.RequiredPortDeal				= BuildTextLabelPairPinkIfNotZero("Port Deal", "RequiredPortDeal", o.RequiredPortDeal);

					// Egg
					o.RequiredAnyEgg				= BuildTextLabelPairPinkIfNotZero("Any Egg", "RequiredAnyEgg", o.RequiredAnyEgg);

					// Plant X Gold From Market
					o.RequiredXGoldFromMarket		= BuildTextLabelPairPinkIfNotZero("X Gold From Market", "RequiredXGoldFromMarket", o.RequiredXGoldFromMarket);

					// Plant X Gold From Temple
					o.RequiredXGoldFromTemple		= BuildTextLabelPairPinkIfNotZero("X Gold From Temple", "RequiredXGoldFromTemple", o.RequiredXGoldFromTemple);

					// Harvested Tree
					o.RequiredEmbellishAny_Harvested= BuildTextLabelPairPinkIfNotZero("Tree Harvesting Any", "RequiredEmbellishAny_Harvested", o.RequiredEmbellishAny_Harvested);
					o.RequiredEmbellish01_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 01", "RequiredEmbellish01_Harvested", o.RequiredEmbellish01_Harvested);
					o.RequiredEmbellish02_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 02", "RequiredEmbellish02_Harvested", o.RequiredEmbellish02_Harvested);
					o.RequiredEmbellish03_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 03", "RequiredEmbellish03_Harvested", o.RequiredEmbellish03_Harvested);
					o.RequiredEmbellish04_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 04", "RequiredEmbellish04_Harvested", o.RequiredEmbellish04_Harvested);
					o.RequiredEmbellish05_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 05", "RequiredEmbellish05_Harvested", o.RequiredEmbellish05_Harvested);
					o.RequiredEmbellish06_Harvested	= BuildTextLabelPairPinkIfNotZero("Tree Harvesting 06", "RequiredEmbellish06_Harvested", o.RequiredEmbellish06_Harvested);

					// Harvested Tree Gold
					o.RequiredXGoldFromEmbellishAny	= BuildTextLabelPairPinkIfNotZero("X Gold From Any Embellish", "RequiredXGoldFromEmbellishAny", o.RequiredXGoldFromEmbellishAny);
					o.RequiredXGoldFromEmbellish01	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 01", "RequiredXGoldFromEmbellish01", o.RequiredXGoldFromEmbellish01);
					o.RequiredXGoldFromEmbellish02	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 02", "RequiredXGoldFromEmbellish02", o.RequiredXGoldFromEmbellish02);
					o.RequiredXGoldFromEmbellish03	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 03", "RequiredXGoldFromEmbellish03", o.RequiredXGoldFromEmbellish03);
					o.RequiredXGoldFromEmbellish04	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 04", "RequiredXGoldFromEmbellish04", o.RequiredXGoldFromEmbellish04);
					o.RequiredXGoldFromEmbellish05	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 05", "RequiredXGoldFromEmbellish05", o.RequiredXGoldFromEmbellish05);
					o.RequiredXGoldFromEmbellish06	= BuildTextLabelPairPinkIfNotZero("X Gold From Embellish 06", "RequiredXGoldFromEmbellish06", o.RequiredXGoldFromEmbellish06);

					// Nomad Dealer
					o.RequiredNomadDealerPaid				= BuildTextLabelPairPinkIfNotZero("Nomad Dealer Paid", "RequiredNomadDealerPaid", o.RequiredNomadDealerPaid);
					o.RequiredNomadDealerPaidInGold			= BuildTextLabelPairPinkIfNotZero("Nomad Dealer Paid In Gold", "RequiredNomadDealerPaidInGold", o.RequiredNomadDealerPaidInGold);
					o.RequiredNomadDealerPaidInStone		= BuildTextLabelPairPinkIfNotZero("Nomad Dealer Paid In Stone", "RequiredNomadDealerPaidInStone", o.RequiredNomadDealerPaidInStone);
					o.RequiredXGoldNomadDealer				= BuildTextLabelPairPinkIfNotZero("Gold To Nomad Dealer", "RequiredXGoldNomadDealer", o.RequiredXGoldNomadDealer);
					o.RequiredXStoneNomadDealer				= BuildTextLabelPairPinkIfNotZero("Stone To Nomad Dealer", "RequiredXStoneNomadDealer", o.RequiredXStoneNomadDealer);

					// Zero Resource
					o.RequiredZeroResource			= BuildTextLabelPairPinkIfNotZero("Zero Resource", "RequiredZeroResource", o.RequiredZeroResource);

				}
				GUILayout.EndScrollView();
			}
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Draws one labelled integer field and returns the parsed value. A non-zero value is tinted
	/// with Color(1,0,1,1), full red and full blue, so set requirements stand out; GUI.color is
	/// saved first and restored afterwards so the tint does not carry over to later controls.
	/// </summary>
	static int 	BuildTextLabelPairPinkIfNotZero(string labelname, string key, int val)
	{
		GUILayout.BeginHorizontal();
		{
			GUILayout.Label(labelname + ": ");
			Color c = GUI.color;
			if (val != 0) { GUI.color = new Color(1, 0, 1, 1); }
			string v = GUILayout.TextField(val.ToString());
			// TryParse writes its out value even when it fails, so text that does not parse as an
			// int returns 0 rather than the previous value.
			int.TryParse(StringUtils.ClearNonNumericInString(v), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out val);
			GUI.color = c;
		}
		GUILayout.EndHorizontal();
		return val;
	}

	public void		EnterState(LevelDesigner ld)
	{
		// Entering the state drops the old selection and wrappers, which are then rebuilt from the
		// designer's current list in the same order.
		mSelectedObjective	= null;
		mObjectiveList.Clear();

		//Reload objective
		foreach(object o in ld.mObjectiveList)
		{
			Objective obj = o as Objective;
			ObjectiveItem item = new ObjectiveItem(obj);
			mObjectiveList.Add(item);
		}
	}

	public void  LeaveState(LevelDesigner ld)
	{
	}
};
