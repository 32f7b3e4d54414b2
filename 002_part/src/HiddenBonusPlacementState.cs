/*
 * A level-editor state for placing hidden bonus items. EnterState wraps each entry of the
 * designer's mHiddenBonusList in a HiddenBonusItem, and the New and Delete buttons change both
 * lists together. DrawGUI shows the item list and edit fields for the selection, and draws each
 * item as a 50x50 box, green when selected. Update handles the mouse: a click selects the box
 * under the cursor, and dragging moves the selected item.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiddenBonusPlacementState : LevelDesigner.ILevelDesignerState
{
    #region Inner classes
    /// <summary>
    /// Wraps a HiddenItem for the select list; ToString gives "Type : Value", for example "GOLD :
    /// 100".
    /// </summary>
    public class HiddenBonusItem
    {
        public ConsumablesManager.HiddenItem mObject;

        public HiddenBonusItem(ConsumablesManager.HiddenItem o)
        {
            mObject = o;
        }

        public override string ToString()
        {
            return mObject.Type + " : " + mObject.Value;
        }
    }
    #endregion


    List<HiddenBonusItem> mHiddenBonusItemList = new List<HiddenBonusItem>();
    
    private HiddenBonusItem mSelectedHiddenBonus;
    private Vector2 mHiddenBonusTypeScrollBarPos = new Vector2(0, 0);
    private Vector2 mScrollBarPos = new Vector2(0, 0);

    /// <summary>
    /// True from grabbing the selected box until the mouse button is released.
    /// </summary>
    bool mIsDragging;

    #region Selection
    Rect bonusRec;
    GUIStyle style = new GUIStyle();
    #endregion

    #region Inputs
    #region Mouse
    /// <summary>
    /// Item position minus mouse position at grab time, so the grip point is kept. An item at
    /// (100,200) grabbed at (120,210) gives (-20,-10), and the mouse at (300,400) then places the
    /// item at (280,390).
    /// </summary>
    Vector2 mDraggingOffset = Vector2.zero;
    /// <summary>
    /// Input.mousePosition has its origin at the bottom left, so y is flipped against 768 to match
    /// the GUI's top-left boxes. Clicking empty space keeps the current selection.
    /// </summary>
    private void MouseInputs(LevelDesigner ld)
    {
        if (Input.GetMouseButtonDown(0))
        {
            mIsDragging = false; // Erase this if we go to multiple selection for some reason
            Vector2 mousePosition = Input.mousePosition;
            mousePosition.y = 768 - mousePosition.y;

            HiddenBonusItem selection = null;

            // Check if we clicked on a bonus icon
            for (int i = 0; i < mHiddenBonusItemList.Count; ++i)
            {
                Vector2 pos = mHiddenBonusItemList[i].mObject.Position;
                bonusRec = new Rect(pos.x, pos.y, 50, 50);
                if (bonusRec.Contains(mousePosition))
                {
                    selection = mHiddenBonusItemList[i];
                    // Among overlapping boxes the last one hit wins, unless one has the same Type
                    // and Value as the current selection; the scan stops there.
                    if(mSelectedHiddenBonus != null && mSelectedHiddenBonus.mObject.Type == mHiddenBonusItemList[i].mObject.Type && mSelectedHiddenBonus.mObject.Value == mHiddenBonusItemList[i].mObject.Value)
                    {
                        break;
                    }                    
                }
            }

            if(null != selection)
            {
                mSelectedHiddenBonus = selection;
            }
        }
        else
            if (Input.GetMouseButton(0))
            {
                if (mSelectedHiddenBonus != null)
                {
                    Vector2 mousePosition = Input.mousePosition;
                    mousePosition.y = 768 - mousePosition.y;

                    if (!mIsDragging)
                    {
                        //check if we are clicking on the active one
                        if (mousePosition.x < 1024 && mousePosition.y < 768)
                        {
                            Vector2 pos = mSelectedHiddenBonus.mObject.Position;
                            if (new Rect(pos.x, pos.y, 50, 50).Contains(mousePosition))
                            {
                                mIsDragging = true;
                                mDraggingOffset = pos - mousePosition;
                            }
                        }
                    }
                    else
                    {
                        mSelectedHiddenBonus.mObject.Position = mousePosition + mDraggingOffset;
                    }
                }
            }
            else
                mIsDragging = false;
    }
    #endregion
    #endregion

    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x, ld.DockingPoint.y+140, 125, 600));
        mHiddenBonusTypeScrollBarPos = GUILayout.BeginScrollView(mHiddenBonusTypeScrollBarPos, false, true, GUILayout.Width(125), GUILayout.Height(100));
        // Picking in the list replaces the selection made by clicking.
        mSelectedHiddenBonus = SelectList.CreateSelectList(mHiddenBonusItemList, mSelectedHiddenBonus, SelectList.RegStyle, SelectList.SelectedStyle) as HiddenBonusItem;        

        GUILayout.EndScrollView();

        NewHiddenBonusButton(ld);
        DeleteHiddenBonusButton(ld);

        GUILayout.EndArea();

        if (mSelectedHiddenBonus != null)
        {
            GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 125, ld.DockingPoint.y + 140 - 10, 200, 700));

            ConsumablesManager.HiddenItem selectedItem = mSelectedHiddenBonus.mObject;

            mScrollBarPos = GUILayout.BeginScrollView(mScrollBarPos, false, true, GUILayout.Width(200), GUILayout.Height(155));
            // HiddenItem is a reference type (it is used with as), so these edits change the same
            // object held in ld.mHiddenBonusList.
            selectedItem.Type = GuiUtils.BuildTextLabelPair("Type", selectedItem.Type);
            selectedItem.Value = GuiUtils.BuildTextLabelPair("Value", selectedItem.Value);
            selectedItem.Position.x = GuiUtils.BuildTextLabelPair("X", selectedItem.Position.x);
            selectedItem.Position.y = GuiUtils.BuildTextLabelPair("Y", selectedItem.Position.y);

            GUILayout.EndScrollView();

            GUILayout.EndArea();
        }

        // Render items
        foreach (HiddenBonusItem bonus in mHiddenBonusItemList)
        {
            Vector2 pos = bonus.mObject.Position;

            // The tint is set per box and reset after the loop, so other GUI drawing stays
            // untinted.
            if (bonus == mSelectedHiddenBonus)
            {
                GUI.color = new Color(0, 1, 0, 1);
            }
            else
            {
                GUI.color = new Color(1, 1, 1, 1);
            }

            GUI.Box(new Rect(pos.x, pos.y, 50, 50), bonus.mObject.Type+"\n"+bonus.mObject.Value);
        }

        GUI.color = new Color(1, 1, 1, 1);
    }


    public void Update(LevelDesigner ld)
    {
        MouseInputs(ld);
    }

    /// <summary>
    /// Rebuilds the wrappers from the designer's list and clears the selection.
    /// </summary>
    public void EnterState(LevelDesigner ld)
    {
        mSelectedHiddenBonus = null;
        mHiddenBonusItemList.Clear();
        foreach (object o in ld.mHiddenBonusList)
        {
            ConsumablesManager.HiddenItem item = o as ConsumablesManager.HiddenItem;
            HiddenBonusItem temp = new HiddenBonusItem(item);
            mHiddenBonusItemList.Add(temp);
        }
    }

    public void LeaveState(LevelDesigner ld)
    {
        
    }

    /// <summary>
    /// Adds a GOLD item worth 100 at (512, 325) to both lists and selects it.
    /// </summary>
    private void NewHiddenBonusButton(LevelDesigner ld)
    {
        if (GUILayout.Button("New"))
        {
            // Create new hiddenItem
            ConsumablesManager.HiddenItem item = new ConsumablesManager.HiddenItem();
            item.Type = "GOLD";
            item.Value = 100;
            item.Position = new Vector2(512,325);
            ld.mHiddenBonusList.Add(item);

            HiddenBonusItem temp = new HiddenBonusItem(item);
            mHiddenBonusItemList.Add(temp);

            // Select it
            mSelectedHiddenBonus = temp;

        }
    }

    /// <summary>
    /// Removes the selected item from both lists and deselects it.
    /// </summary>
    private void DeleteHiddenBonusButton(LevelDesigner ld)
    {
        if (mSelectedHiddenBonus != null)
        {
            if (GUILayout.Button("Delete"))
            {
                // Remove hiddenItem
                ld.mHiddenBonusList.Remove(mSelectedHiddenBonus.mObject);
                mHiddenBonusItemList.Remove(mSelectedHiddenBonus);

                // Unselect
                mSelectedHiddenBonus = null;
            }
        }
    }
}
