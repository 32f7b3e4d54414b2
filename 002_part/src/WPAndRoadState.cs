/*
 * Drives the level designer's waypoint and road editing mode. EnterState wraps each designer
 * location and connection in an item that owns a scene marker (a waypoint mesh or a line object),
 * then the designer calls Update for keyboard nudges, mouse dragging and selection colour, and
 * DrawGUI for the immediate-mode lists and buttons on each GUI pass. Edits go straight into the
 * designer's mWaypointsList and mConnectionsList, with the local item lists kept in the same
 * order. LeaveState destroys the waypoint markers and hands the line objects to the designer's
 * road marker list, which the next EnterState destroys before rebuilding.
 */
using System; 
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class WPAndRoadState : LevelDesigner.ILevelDesignerState
{
	public WPAndRoadState()
	{
	}
	
	//============================================
	// EditLocation
	//============================================
	public class EditLocation : RouteEngine.Location
	{
		public EditLocation( RouteEngine.Location source )
		:base( source.Identifier, source.Position )
		{
		}
		
		public EditLocation( string identifier, Vector2 pos ) : base(identifier, pos)
		{
		}
		
		/// <summary>
		/// Writable wrappers around the base grid position and identifier, used by the arrow keys
		/// and the text fields.
		/// </summary>
		public int SetGridPosX
		{
			get{ return GridPosX; }
			set{ GridPosX = value; }
		}
		
		public int SetGridPosY
		{
			get{ return GridPosY; }
			set{ GridPosY = value; }
		}
		
		public string SetIdentifier {
			get { return Identifier; }
			set { Identifier = value; }
		}
	}
	
	//============================================
	// EditConnection
	//============================================
	public class EditConnection : RouteEngine.Connection
	{
		public EditConnection( RouteEngine.Connection source )
		:base (source.A, source.B, source.Weight)
		{
		}
		
		public EditConnection(WPAndRoadState.EditLocation a, WPAndRoadState.EditLocation b, int weight)
		:base(a, b, weight)
		{
		}

		public EditLocation SetA
		{
			// Yields null when the end is unset or is not an EditLocation.
			get{ return A as EditLocation; }
			set{ A = value; }
		}
		
		public EditLocation SetB
		{
			get{ return B as EditLocation; }
			set{ B = value; }
		}
	}
	
	//============================================
	// WayPointItem
	//============================================
	public class WayPointItem
	{
		/// <summary>
		/// The marker mesh is placed with the location's y negated and is tinted red or green by
		/// Update.
		/// </summary>
		public EditLocation mObject;
		public GameObject mWayPointMarker;
		
		public WayPointItem(EditLocation o){ mObject = o; }
		
		public override string ToString()
		{
			// Example: identifier "A" at grid 3,12 gives "A: 3x 12y", each number padded to two
			// characters.
			return mObject.Identifier + ":" + mObject.GridPosX.ToString().PadLeft(2) + "x " + mObject.GridPosY.ToString().PadLeft(2) + "y";
		}
		
		public void Destroy()
		{
			UnityEngine.Object.Destroy(mWayPointMarker);
			mWayPointMarker = null;
		}
	};
	
	//============================================
	// ConnectionItem
	//============================================
	public class ConnectionItem
	{
		public EditConnection mObject;
		public GameObject mConnectionMarker;
		
		public ConnectionItem(EditConnection o){ mObject = o; }
		
		public override string ToString()
		{
			return ( mObject.A != null ? mObject.A.Identifier : "null" ) + " " + ( mObject.B != null ? mObject.B.Identifier : "null" );
		}
		
		public void UpdatePosition()
		{
			// A new connection has no ends until both are picked in the GUI, so no line is drawn
			// before then.
			if(mObject.A == null || mObject.B == null || mConnectionMarker == null)
				return;
			
			LineRenderer line = mConnectionMarker.GetComponent<LineRenderer>();
			
			line.SetVertexCount(2);
			// Position y is negated so the line meets the waypoint markers, which are placed with
			// the same flip.
			Vector2 tail = new Vector2(mObject.A.Position.x, (-mObject.A.Position.y));
			Vector2 head = new Vector2(mObject.B.Position.x, (-mObject.B.Position.y));
			line.SetPosition(0, tail);
			line.SetPosition(1, head);
		}
		
		public void Destroy()
		{
			UnityEngine.Object.Destroy(mConnectionMarker);
			mConnectionMarker = null;
		}
	};
	
	
	//============================================
	// LevelDesignerState Iface
	//============================================
	public void Update(LevelDesigner ld)
	{
		CheckInputs(ld);
		
		MouseInputs(ld);
		
		// Colours change only when the selection differs from the one last coloured: the old
		// waypoint turns red and the new one green.
		if(mSelectedWaypoint != mSelectedPreviousWaypoint)
		{
			if(mSelectedPreviousWaypoint != null)
			{
				((mSelectedPreviousWaypoint as WayPointItem).mWayPointMarker.GetComponent<MeshRenderer>())
					.material.color = Color.red;
			}
			if(mSelectedWaypoint != null)
			{
				((mSelectedWaypoint as WayPointItem).mWayPointMarker.GetComponent<MeshRenderer>())
					.material.color = Color.green;
			}
			mSelectedPreviousWaypoint = mSelectedWaypoint;
		}
	}
	
	private void MouseInputs(LevelDesigner ld)
	{
		if(mIsDragging)
		{
			Vector2 mouseGUIPos = Input.mousePosition;
			// Input.mousePosition has its origin at the bottom; subtracting from a fixed height of
			// 768 flips it to the top-left origin of the GUI positions.
			mouseGUIPos.y = 768 - mouseGUIPos.y;
			
			// Adding the offset recorded at drag start keeps the button where it was grabbed under
			// the cursor instead of snapping its corner to the mouse; the grid coordinate is then
			// clamped to 0..100 on both axes.
			Vector2 gridCoord = Grid.FromScreenSpace(mouseGUIPos+mDraggingOffset);
			gridCoord.x = Mathf.Clamp(gridCoord.x, 0, 100);
			gridCoord.y = Mathf.Clamp(gridCoord.y, 0, 100);
			(mSelectedWaypoint as WayPointItem).mObject.GridCoord = new Vector2(gridCoord.x, gridCoord.y);
		}
	}
	
	private void CheckInputs(LevelDesigner ld)
	{
		if(mSelectedWaypoint != null)
		{
			EditLocation el = (mSelectedWaypoint as WayPointItem).mObject;
			if(el != null)
			{
				// Each arrow acts on release and moves one grid cell; Up lowers Y. Left and Right
				// exclude each other, as do Up and Down, but one horizontal and one vertical move
				// can both happen in a frame. Results are clamped to 0..max bound, e.g. Left at X
				// 0 gives -1, reset to 0.
				if(Input.GetKeyUp(KeyCode.LeftArrow))
				{
					el.SetGridPosX--;
					if(el.GridPosX < 0)
					{
						el.SetGridPosX = 0;
					}
				}
				else if(Input.GetKeyUp(KeyCode.RightArrow))
				{
					el.SetGridPosX++;
					if(el.GridPosX > Grid.GetMaxBoundX())
					{
						el.SetGridPosX = Grid.GetMaxBoundX();
					}
				}
				if(Input.GetKeyUp(KeyCode.UpArrow))
				{
					el.SetGridPosY--;
					if(el.GridPosY < 0)
					{
						el.SetGridPosY = 0;
					}
				}
				else if(Input.GetKeyUp(KeyCode.DownArrow))
				{
					el.SetGridPosY++;
					if(el.GridPosY > Grid.GetMaxBoundY())
					{
						el.SetGridPosY = Grid.GetMaxBoundY();
					}
				}
			}
		}
	}
	
	public void DrawGUI(LevelDesigner ld)
	{
		DrawWPGUI(ld);
		DrawConnectionGUI(ld);
		
		// Update Connection Marker Position
		foreach( ConnectionItem cItem in mConnectionList)
		{
			cItem.UpdatePosition();
		}
	}
	
	//============================================
	// WAYPOINTS
	//============================================
	public void EnterState(LevelDesigner ld)
	{
		// Destroy Road Markers
		foreach(object obj in ld.mRoadMarkersList)
		{
			// These are the line objects registered by the last LeaveState; fresh ones are created
			// below for each connection, so keeping them would draw each road twice.
			GameObject go = obj as GameObject;
			UnityEngine.Object.Destroy(go);
		}
		
		// Selection is reset because the item lists are rebuilt, so old items no longer match.
		mSelectedWaypoint = null;
		mSelectedPreviousWaypoint = null;
		mWaypointItemList.Clear();
		// Item order follows the designer list order, which the move buttons rely on when they
		// reuse one index for both lists.
		foreach( object obj in ld.mWaypointsList )
		{
			EditLocation loc = obj as EditLocation;
			WayPointItem wpItem = new WayPointItem(loc);
			AddWayPointMarker(wpItem);
			mWaypointItemList.Add (wpItem);
		}
		
		mSelectedConnection = null;
		mConnectionList.Clear();
		// Create Connection SceneObjects
		foreach( object obj in ld.mConnectionsList )
		{
			EditConnection con = obj as EditConnection;
			ConnectionItem conItem = new ConnectionItem(con);
			AddConnection(conItem);
			mConnectionList.Add(conItem);
		}
	}
	
	static private void AddWayPointMarker(WayPointItem item)
	{
		// The mesh is named after the identifier and placed with y negated, the same flip used for
		// lines and for the selected-waypoint update.
		GameObject road_marker_go =  UnityEngine.Object.Instantiate( AssetLoader.Load<GameObject>("Debug/WaypointDebug") ) as GameObject;
		road_marker_go.name = "Waypoint - " + item.mObject.Identifier;
		Vector2 pos = new Vector2(item.mObject.Position.x, (-item.mObject.Position.y));
		road_marker_go.transform.position = pos;
		
		item.mWayPointMarker = road_marker_go;
	}
	
	static private void AddConnection(ConnectionItem item)
	{
		// The line gets no vertices here; UpdatePosition sets them once both ends exist.
		GameObject connection_go =  UnityEngine.Object.Instantiate( AssetLoader.Load<GameObject>("Debug/RoadRenderer") ) as GameObject;
		connection_go.name = "Connection";

		item.mConnectionMarker = connection_go;
	}
	
	private void DestroyWayPointMarkers()
	{
		foreach(WayPointItem wayItem in mWaypointItemList )
		{
			UnityEngine.Object.Destroy( wayItem.mWayPointMarker );
		}
	}
	
	private void RegisterConnectionMarkers(LevelDesigner ld)
	{
		foreach(ConnectionItem conItem in mConnectionList )
		{
			ld.mRoadMarkersList.Add( conItem.mConnectionMarker );
		}
	}
	
	public void LeaveState(LevelDesigner ld)
	{
		// Destroy SceneObjects
		DestroyWayPointMarkers();
		// Connection lines stay in the scene through the designer's road marker list, so roads
		// remain visible in other states, while waypoint markers are destroyed outright.
		RegisterConnectionMarkers(ld);
	}
	

	private void DrawWPGUI(LevelDesigner ld)
	{
		// LEFT COLUMN for waypoints
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 140, 125, 550));
		// The scroll position lives in a field because immediate-mode GUI keeps no state between
		// passes; the returned selection replaces mSelectedWaypoint, so clicking a row selects it.
		mWayPointScrollBarPos = GUILayout.BeginScrollView(mWayPointScrollBarPos, false, true, GUILayout.Width(110), GUILayout.Height(200));
		mSelectedWaypoint = SelectList.CreateSelectList(mWaypointItemList, mSelectedWaypoint, SelectList.RegStyle, SelectList.SelectedStyle);
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		
		
		// RIGHT COLUMN for waypoint buttons
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 145, ld.DockingPoint.y + 155, 200, 550));	
		if( mSelectedWaypoint != null )
		{	
			EditLocation loc = (mSelectedWaypoint as WayPointItem).mObject;
			// The fields are read back and written into the location on every pass, with grid X
			// and Y clamped to 0..max bound, e.g. typing -3 stores 0.
			loc.SetIdentifier = GuiUtils.BuildTextLabelPair("Identifier", loc.Identifier );
			int buttonX = GuiUtils.BuildTextLabelPair("X", loc.GridPosX);
			int buttonY = GuiUtils.BuildTextLabelPair("Y", loc.GridPosY);

			if(buttonX < 0) {buttonX = 0;}
			if(buttonX > Grid.GetMaxBoundX()) { buttonX = Grid.GetMaxBoundX();}
			
			if(buttonY < 0 ) {buttonY = 0;}
			if(buttonY > Grid.GetMaxBoundY()) {buttonY = Grid.GetMaxBoundY();}
			
			loc.SetGridPosX = buttonX;
			loc.SetGridPosY = buttonY;
			
			// Grid position is authoritative: Position is recomputed from the cell centre each
			// pass, and the marker follows with y negated while keeping its z.
			Vector2 screenPos = Grid.Instance().GetScreenCenterPosition(loc.GridPosX, loc.GridPosY);
			loc.Position = screenPos;
			(mSelectedWaypoint as WayPointItem).mWayPointMarker.transform.position = new Vector3(screenPos.x, (-screenPos.y), (mSelectedWaypoint as WayPointItem).mWayPointMarker.transform.position.z);
		}
		
		new_waypoint_button(ld);
		
		if( mSelectedWaypoint != null)
		{
			delete_waypoint_button(ld);
			move_up_waypoint_button(ld);
			move_down_waypoint_button(ld);
		}
		GUILayout.EndArea();
		
		DrawWaypointsText(ld);
	}
	
	private void new_waypoint_button(LevelDesigner ld)
	{
		if(GUILayout.Button("New"))
		{
			// A new waypoint starts at a fixed position, is appended to both lists in step and
			// becomes selected.
			EditLocation location = new EditLocation("New", new Vector2(512.0f, 384.0f));
			ld.mWaypointsList.Add(location);
			WayPointItem item = new WayPointItem(location);
			mWaypointItemList.Add(item);
			AddWayPointMarker(item);
			mSelectedWaypoint = item;
			// A y of int.MaxValue scrolls the list to its end, where the new row sits.
			mWayPointScrollBarPos = new Vector2(0.0f, int.MaxValue);
		}
	}
	
	private void move_up_waypoint_button(LevelDesigner ld)
	{
		if( (mSelectedWaypoint != null) && GUILayout.Button( "MoveUp" ) )
		{
			WayPointItem item = mSelectedWaypoint as WayPointItem;
			EditLocation location = item.mObject;
			// Example: the item at index 2 is removed and reinserted at 1; at index 0 the computed
			// -1 becomes 0, so it is reinserted where it was.
			int index = ld.mWaypointsList.IndexOf(location) - 1;
			if( index < 0 )
			{
				index = 0; // Don't allow Underflow
			}
			// The same index is applied to the item list, so both lists must share one order.
			ld.mWaypointsList.Remove(location);
			ld.mWaypointsList.Insert(index, location); // Move up
			mWaypointItemList.Remove(item);
			mWaypointItemList.Insert(index, item);
		}
	}
	
	private void move_down_waypoint_button(LevelDesigner ld)
	{
		if( mSelectedWaypoint != null && GUILayout.Button( "MoveDown" ) )
		{
			WayPointItem item = mSelectedWaypoint as WayPointItem;
			EditLocation location = item.mObject;
			// Example with 3 items: index 1 gives 2, and after removal inserting at 2 puts it
			// last; index 2 gives 3, equal to Count, reduced to 2, so it stays last.
			int index = ld.mWaypointsList.IndexOf(location) + 1;
			if( index == ld.mWaypointsList.Count )
			{
				index--; // Don't allow overflow
			}
			ld.mWaypointsList.Remove(location);
			ld.mWaypointsList.Insert(index, location); // Move down
			mWaypointItemList.Remove(item);
			mWaypointItemList.Insert(index, item);
		}
	}
	
	private void delete_waypoint_button(LevelDesigner ld)
	{	
		if( mSelectedWaypoint != null && GUILayout.Button( "Delete" ) )
		{	
			WayPointItem wayItem = mSelectedWaypoint as WayPointItem;
			
			// Connections touching this waypoint are deleted too, so no connection keeps a removed
			// location as an end.
			ld.mWaypointsList.Remove(wayItem.mObject);
			mWaypointItemList.Remove(mSelectedWaypoint);
			
			DeleteConnectionsToWayPoint(ld, wayItem);

			wayItem.Destroy();
			mSelectedWaypoint = null;
			mIsDragging = false;
			// The previous selection is cleared as well; otherwise Update would try to recolour
			// the marker whose reference Destroy set to null.
			mSelectedPreviousWaypoint = null;
		}
	}
	
	//============================================
	// CONNECTIONS
	//============================================
	
	private ArrayList mConnectionList = new ArrayList();

	private void new_connection_button(LevelDesigner ld)
	{
		if(GUILayout.Button("New"))
		{
			// A connection starts with no ends and weight 0; the list shows it as "null null"
			// until both ends are picked.
			EditConnection con = new EditConnection( null, null, 0);
			ld.mConnectionsList.Add( con );
			ConnectionItem item = new ConnectionItem(con);
			mConnectionList.Add(item);
			AddConnection( item );
			mSelectedConnection = item;
			mConnectionScrollBarPos = new Vector2(0.0f, int.MaxValue);
		}
	}
	
	private void delete_connection_button(LevelDesigner ld)
	{	
		if( (mSelectedConnection != null) && GUILayout.Button( "Delete" ) )
		{	
			// Destroys the line object and removes the connection from both lists.
			ConnectionItem item = mSelectedConnection as ConnectionItem;
			ld.mConnectionsList.Remove(item.mObject);
			mConnectionList.Remove(mSelectedConnection);
			
			item.Destroy();
			mSelectedConnection = null;
		}
	}	
	
	private void move_up_connection_button(LevelDesigner ld)
	{
		if( (mSelectedConnection != null) && GUILayout.Button( "MoveUp" ) )
		{
			// Same index logic as the waypoint MoveUp and MoveDown buttons, applied to the
			// designer's connection list and the local item list.
			ConnectionItem item = (mSelectedConnection as ConnectionItem);
			EditConnection con = item.mObject;
			int index = ld.mConnectionsList.IndexOf(con) - 1;
			if( index < 0 )
			{
				index = 0; // Don't allow Underflow
			}
			ld.mConnectionsList.Remove(con);
			ld.mConnectionsList.Insert(index, con); // Move up
			mConnectionList.Remove(mSelectedConnection);
			mConnectionList.Insert(index, mSelectedConnection);
		}
	}
	
	private void move_down_connection_button(LevelDesigner ld)
	{
		if( (mSelectedConnection != null) && GUILayout.Button( "MoveDown" ) )
		{
			ConnectionItem item = (mSelectedConnection as ConnectionItem);
			EditConnection con = item.mObject;
			int index = ld.mConnectionsList.IndexOf(con) + 1;
			if( index == ld.mConnectionsList.Count )
			{
				index--; // Don't allow overflow
			}
			ld.mConnectionsList.Remove(con);
			ld.mConnectionsList.Insert(index, con); // Move down
			mConnectionList.Remove(mSelectedConnection);
			mConnectionList.Insert(index, mSelectedConnection);
		}
	}
	
	private void DeleteConnectionsToWayPoint(LevelDesigner ld, WayPointItem wayPoint)
	{
		// Matches are gathered first and removed in a second loop, because removing from an
		// ArrayList while a foreach enumerates it throws InvalidOperationException.
		ArrayList itemsToDelete = new ArrayList();

		foreach(object obj in mConnectionList)
		{
			ConnectionItem item = obj as ConnectionItem;
			if( item.mObject.A == wayPoint.mObject || item.mObject.B == wayPoint.mObject )
			{
				itemsToDelete.Add(obj);
			}
		}

		foreach( object obj in itemsToDelete )
		{
			ConnectionItem item = obj as ConnectionItem;
			item.Destroy();
			mConnectionList.Remove(obj);
			ld.mConnectionsList.Remove(item.mObject);
		}
	}
	
	public void DrawWaypointsText(LevelDesigner ld)
	{
		foreach( WayPointItem wayItem in mWaypointItemList)
		{
			if( wayItem.mWayPointMarker != null)
			{
				// The marker's world y is flipped back and converted to tool space, so each
				// identifier button sits over its marker.
				Vector2 pos = GuiUtils.ConvertToToolPosition( new Vector2(wayItem.mWayPointMarker.transform.position.x, (-wayItem.mWayPointMarker.transform.position.y)), ld.Resolution.y );
				if( GUI.Button( new Rect(pos.x, pos.y, 50, 25), wayItem.mObject.Identifier ) )
				{
					// The first click selects the waypoint and starts a drag, recording the offset
					// from cursor to the button's corner; any label click while dragging drops it
					// in place. Example: button at (300,200), cursor at (310,205) gives offset
					// (-10,-5).
					if( !mIsDragging )
					{
						Vector2 mouseGUIPos = Input.mousePosition;
						mouseGUIPos.y = 768 - mouseGUIPos.y;
						mSelectedWaypoint = wayItem;
						mIsDragging = true;
						mDraggingOffset = pos - mouseGUIPos;
					}
					else
					{
						mIsDragging = false;
					}
				}
			}
		}
	}
	
	private void DrawConnectionGUI(LevelDesigner ld)
	{
		int column_width = 125;
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 155 + 200, column_width, 550));	
		mConnectionScrollBarPos = GUILayout.BeginScrollView(mConnectionScrollBarPos, false, true, GUILayout.Width(90), GUILayout.Height(200));
		mSelectedConnection = SelectList.CreateSelectList(mConnectionList, mSelectedConnection, SelectList.RegStyle, SelectList.SelectedStyle);
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		
		
		if( mSelectedConnection != null )
		{
			ConnectionItem item = mSelectedConnection as ConnectionItem;
			object obj = null;
			
			int width = 55;
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x + column_width, 355, 200, 550));
			mWayPointScrollBarPosA = GUILayout.BeginScrollView(mWayPointScrollBarPosA, false, true, GUILayout.Width(width), GUILayout.Height(200));
				// Pick lists choose ends A and B from the designer's waypoints; a null result
				// keeps the current end, and a pick equal to the other end is ignored, so this GUI
				// never links a waypoint to itself.
				obj = SelectList.CreateSelectList( ld.mWaypointsList, item.mObject.A, SelectList.RegStyle, SelectList.SelectedStyle);
					if(obj != null && obj != item.mObject.B)
					{
						item.mObject.SetA = obj as EditLocation;
					}
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			
			GUILayout.BeginArea(new Rect(ld.DockingPoint.x + column_width + width, 355, 200, 550));
				mWayPointScrollBarPosB = GUILayout.BeginScrollView(mWayPointScrollBarPosB, false, true, GUILayout.Width(width), GUILayout.Height(200));
					obj = SelectList.CreateSelectList(ld.mWaypointsList, item.mObject.B, SelectList.RegStyle, SelectList.SelectedStyle);
					if(obj != null && obj != item.mObject.A)
					{
						item.mObject.SetB = obj as EditLocation;
					}
				GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			item.UpdatePosition();
		}
		
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x, ld.DockingPoint.y + 155 + 200 + 200, 200, 550));
			// These run on every pass; Delete and the move buttons check the selection themselves,
			// so they appear only when a connection is selected.
			new_connection_button(ld);
			
			delete_connection_button(ld);
			
			move_up_connection_button(ld);
			move_down_connection_button(ld);
		GUILayout.EndArea();
	}
	
	#region IMPLEMENTATION
	private Vector2 mWayPointScrollBarPos = new Vector2(0.0f, 0.0f);
	private ArrayList mWaypointItemList = new ArrayList();
	/// <summary>
	/// Holds the selected WayPointItem as object and is cast back where used;
	/// mSelectedPreviousWaypoint is the one Update last coloured green.
	/// </summary>
	private object mSelectedWaypoint = null;
	private object mSelectedPreviousWaypoint = null;
	
	private Vector2 mConnectionScrollBarPos = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Scroll positions of the end A and end B pick lists.
	/// </summary>
	private Vector2 mWayPointScrollBarPosA = new Vector2(0.0f, 0.0f);
	private Vector2 mWayPointScrollBarPosB = new Vector2(0.0f, 0.0f);

	private object mSelectedConnection = null;
	
	// Drag'n'Drop
	private bool mIsDragging = false;
	/// <summary>
	/// Set by DrawWaypointsText and read by MouseInputs: the offset from cursor to the grabbed
	/// button's top-left corner in GUI coordinates.
	/// </summary>
	private Vector2 mDraggingOffset;
	#endregion
	
}
