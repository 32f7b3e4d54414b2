/*
 * Lets a level designer select, place, move, retype and delete buildings, keeping its own list of
 * BuildingItem wrappers in the same membership as the designer's building list. Update runs every
 * frame: arrow keys nudge the selected building one grid cell, and mouse clicks select or drag it.
 * DrawGUI draws the building list, the type and position fields and the instance fields, and
 * recreates the building when its type changes. EnterState must run first, because it rebuilds the
 * wrappers and the sorted type names. The selection marker is created lazily and destroyed when
 * nothing is selected or the state is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingPlacementState : LevelDesigner.ILevelDesignerState
{
	//==========================================================================================================
	// MEMBERS
	//==========================================================================================================
	
	private Vector2						mScrollBarPosBuilding 		= new Vector2(0, 0);
	private Vector2 					mScrollBarPosBuildingType 	= new Vector2(0, 0);
	private Vector2						mScrollBarPosInstanceFields = new Vector2(0, 0);
	
	/// <summary>
	/// Debug marker placed at the selected building's centre; null whenever no marker exists.
	/// </summary>
	private GameObject 					mSelectedBuildRefPoint = null;
	private List<BuildingItem>			mBuildingList			= new List<BuildingItem>();
	private BuildingItem 				mSelectedBuilding 		= null;
	private BuildingItem 				mPreviousSelectedBuilding	= null;
	private List<string>				mBuildingTypeList		= new List<string>();
	private System.Object				mSelectedBuildingType 	= null;

	/// <summary>
	/// Instance field values keyed "INSTANCE_" plus the upper-cased field name, passed to the
	/// factory when the building is recreated with a new type.
	/// </summary>
	private Dictionary<string, Node>	mInstanceFields			= new Dictionary<string, Node>();
	
	/// <summary>
	/// True only while a drag that began on the selected building is in progress; every new press
	/// and every release resets it.
	/// </summary>
	private bool mIsDragging = false;
	private Vector2 mDraggingOffset = new Vector2();
	

	//==========================================================================================================
	
	public void Update(LevelDesigner ld)
	{
		if (mSelectedBuilding != null)
		{
			// Keyboard nudging applies only to a selection, but mouse handling always runs so a
			// first click can select.
			CheckInputs(ld);
		}
		MouseInputs(ld);
	}
	
	/// <summary>
	/// Each key acts on release, so holding a key moves one cell. Left/Right exclude each other and
	/// Up/Down exclude each other, but one horizontal and one vertical move can happen in the same
	/// frame. Up lowers GridPosY. A move past 0 or past the grid's maximum bound is dropped.
	/// </summary>
	private void CheckInputs(LevelDesigner ld)
	{
		Building building = mSelectedBuilding.mObject;
		int posX = 0;
		int posY = 0;
		
		if (building != null)
		{
			// Check for arrow keys moving the building
			if (Input.GetKeyUp(KeyCode.LeftArrow))  // Left
			{
			    posX = building.GridPosX - 1;
				if (posX >= 0)
				{
					building.SetPositionsAndSpriteForLevelDesigner( posX, building.GridPosY );
				}
			}
			else if (Input.GetKeyUp(KeyCode.RightArrow))  // Right
			{
			    posX = building.GridPosX + 1;
				if (posX <= Grid.GetMaxBoundX())
				{
					building.SetPositionsAndSpriteForLevelDesigner( posX, building.GridPosY );
				}
			}
			
			if (Input.GetKeyUp(KeyCode.UpArrow))  // Up
			{
			    posY = building.GridPosY - 1; 
				if (posY >= 0)
				{
					building.SetPositionsAndSpriteForLevelDesigner( building.GridPosX, posY );
				}
			}
			else if (Input.GetKeyUp(KeyCode.DownArrow))  // Down
			{
			    posY = building.GridPosY + 1;
				if (posY <= Grid.GetMaxBoundY())
				{
					building.SetPositionsAndSpriteForLevelDesigner( building.GridPosX, posY );
				}
			}
			
			// The marker is created on first use and reused afterwards; DrawGUI and LeaveState
			// destroy it.
			if (mSelectedBuildRefPoint == null) 
			{
				mSelectedBuildRefPoint					= GameObject.Instantiate(AssetLoader.Load<GameObject>("Debug/WaypointDebug")) as GameObject;
				mSelectedBuildRefPoint.name				= "Building ref point";
			}

			Vector3 buildingPosition = building.BuildingFixCenterPosition;
			buildingPosition.y	= -buildingPosition.y; // Y angular goes the wrong way
			buildingPosition.z	= -650f;
			mSelectedBuildRefPoint.transform.position = buildingPosition;
		}
	}
	
	
	private void MouseInputs(LevelDesigner ld)
	{
		if (Input.GetMouseButtonDown(0))
		{
			// Left Mouse Click
			mIsDragging = false;
			// Select Building base on Mouse click position
			Vector2 mousePosAngular = new Vector2(Input.mousePosition.x, 768f - Input.mousePosition.y);
            BuildingPlacementState.BuildingItem clickedBuilding = null; 
            // The selected building wins where buildings overlap; otherwise the last matching
            // building in the list wins. For example, with B first and A (selected) second both
            // under the cursor, clickedBuilding becomes B and then A, and the loop stops on A.
            for (int i = 0; i < mBuildingList.Count; i++)
			{
				Vector2 spritePos = mBuildingList[i].mObject.GetPositionWithOffset2();
				Rect spriteRect = new Rect(spritePos.x, spritePos.y, mBuildingList[i].mObject.GetSize().x, mBuildingList[i].mObject.GetSize().y);
				if (spriteRect.Contains(mousePosAngular))
				{
					clickedBuilding = mBuildingList[i];
					if (mSelectedBuilding != null && mSelectedBuilding.mObject.GetUniqueID() == mBuildingList[i].mObject.GetUniqueID())
					{
						break;
					}
				}
			}
            // A click on empty space leaves the current selection as it is.
            if (clickedBuilding != null)
            {
                mSelectedBuilding = clickedBuilding;
                mSelectedBuildingType = clickedBuilding.mObject.GetBuildingInfo().buildingType;
            }
		}
		else if (Input.GetMouseButton(0))
		{
			// Left Mouse Drag
			if (mSelectedBuilding != null)
			{
				Vector2 mousePosAngular = new Vector2(Input.mousePosition.x, 768f - Input.mousePosition.y);
				// The drag begins on the first held frame whose press lies inside the selected
				// building's rect; pressing anywhere else leaves it undragged.
				if (mIsDragging == false)
				{
					// Check if the mouse is pressed upon the selected building
					if (mousePosAngular.x < 1024f && mousePosAngular.y < 768f  )
					{
						Vector2 spritePos = mSelectedBuilding.mObject.BuildingFixPosition;
						Rect spriteRect = new Rect(spritePos.x, spritePos.y, mSelectedBuilding.mObject.GetSize().x, mSelectedBuilding.mObject.GetSize().y);
						if (spriteRect.Contains(mousePosAngular))
						{
							mIsDragging = true;
							// The offset keeps the grab point fixed under the cursor: spritePos
							// (100,200) grabbed at (130,210) gives (-30,-10).
							mDraggingOffset = spritePos - mousePosAngular;
						}
					}
				}
				else
				{
					// The target rect corner plus half the building size is converted to grid
					// cells; the result is clamped to 0..100 and truncated to whole cells.
					Vector2 newPos = Grid.FromScreenSpace(mousePosAngular + mDraggingOffset + (mSelectedBuilding.mObject.GetSize() / 2));
					newPos.x = Mathf.Clamp(newPos.x, 0, 100f);
					newPos.y = Mathf.Clamp(newPos.y, 0, 100f);

					mSelectedBuilding.mObject.SetPositionsAndSpriteForLevelDesigner((int)newPos.x, (int)newPos.y);
				}
			}
		}
		else
		{
			mIsDragging = false;
		}
	}
	
	
	public void DrawGUI(LevelDesigner ld)
	{
		

		// Select Building Box ---------------------------------
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 140, 125, 550));
		// Building List
		mScrollBarPosBuilding = GUILayout.BeginScrollView(mScrollBarPosBuilding, false, true,
							GUILayout.Width(110), GUILayout.Height(400));
		// The select list returns an object; `as` yields null when no BuildingItem is chosen.
		mSelectedBuilding = SelectList.CreateSelectList(mBuildingList, mSelectedBuilding, SelectList.RegStyle, SelectList.SelectedStyle) as BuildingPlacementState.BuildingItem;	
		
		
		// Building: END
		GUILayout.EndScrollView();
		
		NewBuildingButton(ld);
		DeleteBuildingButton(ld);
		
		GUILayout.EndArea();

		
		// Building Settings  ---------------------------------
		if (mSelectedBuilding != null && mPreviousSelectedBuilding != null &&
			mSelectedBuilding.mObject.GetUniqueID() != mPreviousSelectedBuilding.mObject.GetUniqueID())
		{
			mInstanceFields.Clear();
		}
		mPreviousSelectedBuilding = mSelectedBuilding;
		if (mSelectedBuilding != null)
		{
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 145, ld.DockingPoint.y + 140, 180, 550));

			// Building Type
			mSelectedBuildingType = mSelectedBuilding.mObject.GetBuildingInfo().buildingType;
			mScrollBarPosBuildingType = GUILayout.BeginScrollView(mScrollBarPosBuildingType, false, true,
							GUILayout.Width(180), GUILayout.Height(250));
			mSelectedBuildingType = SelectList.CreateSelectList(mBuildingTypeList, mSelectedBuildingType, SelectList.RegStyle, SelectList.SelectedStyle);
			GUILayout.EndScrollView();
			
			if (mSelectedBuildingType == null)
				mSelectedBuildingType = mSelectedBuilding.mObject.GetBuildingInfo().buildingType;

			// Position
			int valX;
			int valY;
			valX = GuiUtils.BuildTextLabelPair("X", mSelectedBuilding.mObject.GridPosX);
			valY = GuiUtils.BuildTextLabelPair("Y", mSelectedBuilding.mObject.GridPosY);
			// The clamped values are used only when the building is recreated; this block does not
			// move the building.
			if (valX < 0) valX = 0;
			if (valX > Grid.GetMaxBoundX()) valX = Grid.GetMaxBoundX();
			if (valY < 0) valY = 0;
			if (valY > Grid.GetMaxBoundY()) valY = Grid.GetMaxBoundY();

			GUILayout.EndArea();
			
			// INSTANCE FIELDS ==================================
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 145, ld.DockingPoint.y + 450, 180, 200));
			GUILayout.BeginHorizontal();
			GUILayout.Label("Instance fields");
			GUILayout.EndHorizontal();
			
			mScrollBarPosInstanceFields = GUILayout.BeginScrollView(mScrollBarPosInstanceFields, false, true,
							GUILayout.Width(180), GUILayout.Height(170));
			// Each entry has the form "type:name". The value read before this frame's edit is
			// cached, and the edited value is written back to the building. Entries of any other
			// type are skipped.
			foreach (string settings in mSelectedBuilding.mObject.GetBuildingInfo().InstanceFields)
			{
				string[] setting;
				setting = settings.Split(':');
				switch (setting[0].ToLower())
				{
				case "string":
					string valStr = mSelectedBuilding.mObject.BuildingFunctionnality.GetStringInstanceField("INSTANCE_" + setting[1].ToUpper());
					mSelectedBuilding.mObject.BuildingFunctionnality.SetStringInstanceField("INSTANCE_" + setting[1].ToUpper(), GuiUtils.BuildTextLabelPair(setting[1], valStr));
					mInstanceFields["INSTANCE_"+setting[1].ToUpper()] = new StringNode("INSTANCE_"+setting[1].ToUpper(), valStr);
					break;
				case "int":
					int valInt = mSelectedBuilding.mObject.BuildingFunctionnality.GetIntInstanceField("INSTANCE_" + setting[1].ToUpper());
					mSelectedBuilding.mObject.BuildingFunctionnality.SetIntInstanceField("INSTANCE_" + setting[1].ToUpper(), GuiUtils.BuildTextLabelPair(setting[1], valInt));
					mInstanceFields["INSTANCE_"+setting[1].ToUpper()] = new IntNode("INSTANCE_"+setting[1].ToUpper(), valInt);
					break;
				case "float":
					float valFloat = mSelectedBuilding.mObject.BuildingFunctionnality.GetFloatInstanceField("INSTANCE_" + setting[1].ToUpper());
					mSelectedBuilding.mObject.BuildingFunctionnality.SetFloatInstanceField("INSTANCE_" + setting[1].ToUpper(), GuiUtils.BuildTextLabelPair(setting[1], valFloat));
					mInstanceFields["INSTANCE_"+setting[1].ToUpper()] = new FloatNode("INSTANCE_"+setting[1].ToUpper(), valFloat);
					break;
				default:
					break;
				}
			}
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			// When changing the building type we have to create a new building
			if (mSelectedBuilding != null && mSelectedBuildingType as string != mSelectedBuilding.mObject.GetBuildingInfo().buildingType)
			{
				RecreateSelectedBuilding(ld, valX, valY);
				mSelectedBuildingType = mSelectedBuilding.mObject.GetBuildingInfo().buildingType;
			}
			
			
			// Display the Box around the building in angular
			Vector2 spritePos = mSelectedBuilding.mObject.GetPositionWithOffset2();
			if (mSelectedBuilding.mObject != null)
				GUI.Box(new Rect(spritePos.x, spritePos.y, mSelectedBuilding.mObject.GetSize().x, mSelectedBuilding.mObject.GetSize().y), "SPRITE SIZE");
		}
		else
		{
			// The marker is removed as soon as nothing is selected, so it never points at a
			// deleted building.
			if (mSelectedBuildRefPoint != null) 
			{
				GameObject.Destroy(mSelectedBuildRefPoint);
			    mSelectedBuildRefPoint = null;
            }
		}
	}
	
	/// <summary>
	/// The replacement is appended to both lists, so the building moves to the end of the list
	/// order. Both lists must stay in step, because the designer's list is what holds the
	/// buildings.
	/// </summary>
	private void RecreateSelectedBuilding(LevelDesigner ld, int valX, int valY)
	{
		// Re-create the selected building
		BuildingItem building = mSelectedBuilding;
		// Remove the old one:
		ld.mBuildingsList.Remove (building.mObject);
		mBuildingList.Remove(mSelectedBuilding);
		building.mObject.Destroy();
		mSelectedBuilding = null;
		
		// Add the new one:
		mSelectedBuilding = new BuildingItem (LevelElementFactory.CreateBuilding(mSelectedBuildingType as string, valX, valY, mInstanceFields));
		ld.mBuildingsList.Add (mSelectedBuilding.mObject);
		mBuildingList.Add(mSelectedBuilding);
	}
	
	private void NewBuildingButton(LevelDesigner ld)
	{
		if (GUILayout.Button("New"))
		{
			// Every new building starts as "building_site" at a fixed cell with no instance
			// fields, and it is selected right away.
			Building bat = LevelElementFactory.CreateBuilding("building_site", 54, 45, new Dictionary<string, Node>());
			ld.mBuildingsList.Add(bat);
			BuildingItem bi = new BuildingItem(bat);
			mBuildingList.Add(bi);
			mSelectedBuilding = bi;
		}
	}

	
	private void DeleteBuildingButton(LevelDesigner ld)
	{
		// The button appears only while a building is selected. The building is removed from both
		// lists before it is destroyed.
		if (mSelectedBuilding != null && GUILayout.Button("Delete"))
		{
			BuildingItem building = mSelectedBuilding;
			ld.mBuildingsList.Remove(building.mObject);
			mBuildingList.Remove(mSelectedBuilding);
			building.mObject.Destroy();
			mSelectedBuilding = null;
		}		
	}
	
	
	/// <summary>
	/// Wrappers are rebuilt from the designer's list, so changes made in other states show here.
	/// The selection is cleared because old wrappers no longer apply.
	/// </summary>
	public void EnterState(LevelDesigner ld)
	{
		mSelectedBuilding = null;
		mBuildingList.Clear();
		
		foreach (System.Object o in ld.mBuildingsList)
		{
			Building b = o as Building;
			BuildingItem bi = new BuildingItem(b);
			mBuildingList.Add(bi);
		}
		
		mBuildingTypeList = BuildingsInfoLoader.GetListOfTypeNames();
		mBuildingTypeList.Sort();
	}
	
	
	public void LeaveState(LevelDesigner ld)
	{
		if (mSelectedBuildRefPoint != null) 
		{
			GameObject.Destroy(mSelectedBuildRefPoint);
		    mSelectedBuildRefPoint = null;
        }
	}
	
	//===================================================================================================
	// BUILDING ITEM INNER CLASS
	public class BuildingItem
	{
		public Building mObject;

		//---------------------------------------------------------------------------------------------
		public BuildingItem(Building o)
		{
			this.mObject = o;
		}
		
		//----------------------------------------------------------------------------------------------
		public override string ToString()
		{
			// The type ID is the text shown for the building in the select list.
			return mObject.GetBuildingInfo().buildingTypeID.ToString();
		}
	}
}
