/*
 * Edits the level's consumable bonus list. Each BonusChoice in the designer's list has a
 * ConsumableItem wrapper at the same index in a local list, and the add, delete and move buttons
 * keep that order. EnterState rebuilds the wrappers, and DrawGUI shows the list, the buttons and
 * the editor for the selected entry. The Type text, compared case-insensitively, sets the label
 * for Value, and an unrecognised type forces Value to -1. Update and LeaveState do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;


public class ConsumableSelectionState : LevelDesigner.ILevelDesignerState
{
	//==========================================================================================================
	// MEMBERS
	//==========================================================================================================
	private System.Object	mSelectedConsumable 	= null;
	private List<ConsumableItem>	mConsumableList				= new List<ConsumableItem>();
	private Vector2					mConsumableScrollBarPos		= new Vector2(0, 0);
	
	private Vector2 mScrollBarPos = new Vector2(0, 0);
	
	//==========================================================================================================
	
	public void DrawGUI(LevelDesigner ld)
	{
		// Select Consumable Box ---------------------------------
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 0, ld.DockingPoint.y + 140, 125, 600));
		// Consumable List
		mConsumableScrollBarPos = GUILayout.BeginScrollView(mConsumableScrollBarPos, false, true,
							GUILayout.Width(125), GUILayout.Height(100));
		mSelectedConsumable = SelectList.CreateSelectList(mConsumableList, mSelectedConsumable, SelectList.RegStyle, SelectList.SelectedStyle);		
		GUILayout.EndScrollView();
		
		// Consumables
		NewConsumableButton(ld);
		MoveUpObjectiveButton(ld);
		MoveDownObjectiveButton(ld);
		DeleteObjectiveButton(ld);
		// Consumable: END
		GUILayout.EndArea();
		
		if (mSelectedConsumable != null)
		{

			// Consumable Settings  ---------------------------------
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 125, ld.DockingPoint.y + 130, 200, 700));
			// The wrapper shares the BonusChoice with the designer's list, so edits here change
			// the level data directly.
			ConsumablesManager.BonusChoice consumable = (mSelectedConsumable as ConsumableItem).mConsumable;
			
			mScrollBarPos = GUILayout.BeginScrollView(mScrollBarPos, false, true,
								GUILayout.Width(200), GUILayout.Height(55));
			//check the qty condition
			consumable.Type = GuiUtils.BuildTextLabelPair("Type", consumable.Type);
			
			if (consumable.Type.ToUpper() == "SPEED" ||
				consumable.Type.ToUpper() == "GROWTH" ||
				consumable.Type.ToUpper() == "RENT")
			{
				consumable.Value = BuildTextLabelPairPinkIfNotZero(" % ", "Value", consumable.Value);
			}
			else if (consumable.Type.ToUpper() == "GOLD" ||
				consumable.Type.ToUpper() == "STONE")
			{
				consumable.Value = BuildTextLabelPairPinkIfNotZero("Quantity", "Value", consumable.Value);
			}
			else if (consumable.Type.ToUpper() == "TIME" ||
				consumable.Type.ToUpper() == "HIDDEN" ||
				consumable.Type.ToUpper() == "MAGNIFYING")
			{
				consumable.Value = BuildTextLabelPairPinkIfNotZero("Duration", "Value", consumable.Value);
			}
			else 
			{
				// Any type outside the known groups gets -1 on every frame it is shown, so a value
				// typed in the field does not last.
				consumable.Value = -1;
			}

			
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
	
	//----------------------------------------------------------------------------------------------
    public void Update(LevelDesigner ld)
    {

    }
	
	//==========================================================================================================
	// PRIVATE METHODS
	//==========================================================================================================
	private static float BuildTextLabelPairPinkIfNotZero(string labelname, string key, float val)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(labelname + ": ");
		Color defaultColor = GUI.color;
		if (val != 0)
		{
			GUI.color = new Color(1f, 0f, 1f, 1f);
		}
		string valstr = GUILayout.TextField(val.ToString(CultureInfo.InvariantCulture));
		// Characters other than digits, '.' and '-' are dropped before parsing. Text that is not a
		// whole number, such as "" or "12.5", keeps the previous value.
		int parsed;
		if (int.TryParse(StringUtils.ClearNonNumericInString(valstr), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
			val = parsed;
		// GUI.color is restored so the tint does not spread to later controls.
		GUI.color = defaultColor;
		
		GUILayout.EndHorizontal();
		return val;
	}
	
	//----------------------------------------------------------------------------------------------
	private void NewConsumableButton(LevelDesigner ld)
	{
		if (GUILayout.Button("New"))
		{
            // New entries start as GOLD with value 100, are appended to both lists and are
            // selected.
            ConsumablesManager.BonusChoice cb = new ConsumablesManager.BonusChoice();
            cb.Type = "GOLD";
            cb.Value = 100f;
            ld.mConsumableList.Add(cb);
            
			ConsumableItem ci					= new ConsumableItem(cb);
			mConsumableList.Add(ci);
			mSelectedConsumable					= ci;
		}
	}
	
	//----------------------------------------------------------------------------------------------
	private void MoveUpObjectiveButton(LevelDesigner ld)
	{
		if (mSelectedConsumable != null && GUILayout.Button("MoveUp"))
		{
			ConsumableItem item = mSelectedConsumable as ConsumableItem;
			ConsumablesManager.BonusChoice bc = item.mConsumable;
			
			// Both lists share one index because they are kept in the same order. For [A,B,C],
			// moving B up gives index 0, and remove-then-insert yields [B,A,C]; an entry already
			// first stays at 0.
			int currIndex = ld.mConsumableList.IndexOf(bc) - 1;
			if (currIndex < 0)
				currIndex = 0;
			
			ld.mConsumableList.Remove(bc);
			ld.mConsumableList.Insert(currIndex, bc);

			mConsumableList.Remove(item);
			mConsumableList.Insert(currIndex, item);
			
		}
	}

	//----------------------------------------------------------------------------------------------
	private void MoveDownObjectiveButton(LevelDesigner ld)
	{
		if (mSelectedConsumable != null && GUILayout.Button("MoveDown"))
		{
			ConsumableItem item = mSelectedConsumable as ConsumableItem;
			ConsumablesManager.BonusChoice bc = item.mConsumable;
			
			// Moving the last entry down gives an index equal to Count, which is stepped back so
			// the entry stays last. In [A,B,C], moving C down gives 3, which becomes 2.
			int currIndex = ld.mConsumableList.IndexOf(bc) + 1;
			if (currIndex == ld.mConsumableList.Count)
				currIndex--;
			
			ld.mConsumableList.Remove(bc);
			ld.mConsumableList.Insert(currIndex, bc);
			
			mConsumableList.Remove(item);
			mConsumableList.Insert(currIndex, item);
		}
	}	
	
	//----------------------------------------------------------------------------------------------
	private void DeleteObjectiveButton(LevelDesigner ld)
	{
		if (mSelectedConsumable != null && GUILayout.Button("Delete"))
		{
			// The entry is removed from both lists and the selection is cleared, so the editor
			// panel closes.
			ConsumablesManager.BonusChoice b = (mSelectedConsumable as ConsumableItem).mConsumable;
			ld.mConsumableList.Remove(b);
			mConsumableList.Remove(mSelectedConsumable as ConsumableItem);
			mSelectedConsumable = null;
		}		
	}
	
	//==========================================================================================================
	public void EnterState(LevelDesigner ld)
	{
		mSelectedConsumable = null;
		mConsumableList.Clear();
		
		// Wrappers are rebuilt from the designer's list each time, and the selection is reset.
		foreach (System.Object o in ld.mConsumableList)
		{
			ConsumablesManager.BonusChoice bc = o as ConsumablesManager.BonusChoice;
			ConsumableItem ci = new ConsumableItem(bc);
			mConsumableList.Add(ci);
		}
	}
	
	//----------------------------------------------------------------------------------------------
	public void LeaveState(LevelDesigner ld)
	{
	}
	

	//==========================================================================================================
	// CONSUMABLE ITEM INNER CLASS
	public class ConsumableItem
	{
		public	ConsumablesManager.BonusChoice	mConsumable;

		//---------------------------------------------------------------------------------------------
		public ConsumableItem(ConsumablesManager.BonusChoice C)
		{
			mConsumable = C;
		}
		
		//----------------------------------------------------------------------------------------------
		public override string ToString()
		{
			// Shown in the select list as "Type : Value", so edits appear in the list at once.
			return mConsumable.Type + " : " + mConsumable.Value;
		}
	}
}
