/*
 * Provides an in-game level editor as a Unity component. It holds the pieces of the level being
 * edited: background textures, decor sprites, animated decor, buildings, waypoints, road
 * connections, objectives, consumables, hidden bonuses and starting resources. Other code fills
 * these through the Store methods, and saving turns them into one flat list of section and value
 * nodes for ConfigManager.saveConfig. Editing is split into modes implementing
 * ILevelDesignerState. OnGUI draws the active mode plus a selection grid and buttons. Update runs
 * the mode, swaps modes when the grid choice changed, then acts on the button flags set during the
 * last GUI pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Implements IDisposable only to release the pending upload request held in uploadwww.
/// </summary>
public class LevelDesigner : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Level duration in seconds, saved under the key LevelTimeInSecond; mTimeBest and mTimeMiddle
    /// are saved beside it under their own keys.
    /// </summary>
    public int mTime;
    public int mTimeBest;
    public int mTimeMiddle;
    public int mTimerSoundThreshold;

    private PlatformConfig.PlatformRatio mRatio;

    // UI
    public Vector2 Resolution = new Vector2(1360, 768);
    /// <summary>
    /// Top-left corner of the editor panel, which spans to Resolution; with the defaults the panel
    /// is 1360 - 1024 = 336 pixels wide and 768 high.
    /// </summary>
    public Vector2 DockingPoint = new Vector2(1024, 0);

    #region SelectionState
    /// <summary>
    /// The member order must match the label indices filled in ShowMenu, because the grid index is
    /// cast straight to this enum: index 7, labelled "Roads", becomes WaypointAndRoadsPlacement.
    /// Count gets no label.
    /// </summary>
    public enum eLevelDesignerState
    {
        DecorationPlacement,
        Objectives,
        StartingRessources,
        Consumable,
        HiddenBonus,
        BgAndTile,
        BuildingPlacement,
        WaypointAndRoadsPlacement,
        DecoAnimPlacement,
        SVNState,
        Count,
    }

    /// <summary>
    /// The selection grid writes mSelectedState on every GUI pass; CheckInputForStateChange
    /// compares it with mPreviousState to detect a new choice.
    /// </summary>
    eLevelDesignerState mSelectedState = eLevelDesignerState.BgAndTile;
    eLevelDesignerState mPreviousState = eLevelDesignerState.BgAndTile;
    #endregion

    // back group
    public GameObject mBackground;
    // hashtable that store textures name
    public Hashtable mTextures = new Hashtable();

    // variable concerning Saving in file;
    public ArrayList mRoadMarkersList = new ArrayList();				// roadmarker
    /// <summary>
    /// The Store methods only append to these lists and the Add...ToFile methods only read them, so
    /// an object stored twice is written twice.
    /// </summary>
    public ArrayList mDecorList = new ArrayList();						// Sprite (embellishement)
    public ArrayList mBuildingsList = new ArrayList();					// building
    public ArrayList mWaypointsList = new ArrayList();					// Waypoint
    public ArrayList mConnectionsList = new ArrayList();				// road connection
    public ArrayList mObjectiveList = new ArrayList();					// Objective
    public ArrayList mDecorAnimList = new ArrayList();				    // DecorAnim
    public ArrayList mConsumableList = new ArrayList();                 // Consumable selection
    public ArrayList mHiddenBonusList = new ArrayList();                // Hidden bonus selection

    // starting Ressources
    public int mGold = 0;
    public int mStones = 0;
    public int mPriests = 0;
    public int mBuilders = 0;
    public int mJoy = 0;
    public int mFoodEgg = 0;
    public int mRockEgg = 0;
    public int mFastUnkownEgg = 0;
    public int mSlowUnknownEgg = 0;

    /// <summary>
    /// Records the background object and the names of the textures bound to its material slots,
    /// which AddBackgroundToFile writes out later.
    /// </summary>
    public void StoreBackgroundInfo(GameObject bg)
    {
        mBackground = bg;
        mTextures["Mask"] = mBackground.renderer.material.GetTexture("_BlendTex").name;
        mTextures["Ground"] = mBackground.renderer.material.GetTexture("_MainTex").name;
        mTextures["Road"] = mBackground.renderer.material.GetTexture("_TileTex").name;

        // Water is optional; when _WaterTex is bound, _WaterBlendTex is read as well and both
        // names are kept.
        if (mBackground.renderer.material.GetTexture("_WaterTex") != null)
        {
            mTextures["Water"] = mBackground.renderer.material.GetTexture("_WaterTex").name;
            mTextures["WaterMask"] = mBackground.renderer.material.GetTexture("_WaterBlendTex").name;
        }
        else
        {
            // Empty names keep the Water and WaterMask keys present, so the saved BACKGROUND
            // section always has all five texture entries.
            mTextures["Water"] = string.Empty;
            mTextures["WaterMask"] = string.Empty;
        }

    }

    public void StoreDecoInfo(Sprite sp)
    {
        mDecorList.Add(sp);
    }

    public void StoreDecoAnimInfo(DecorAnim da)
    {
        mDecorAnimList.Add(da);
    }

    /// <summary>
    /// Values are copied as given with no range checks. priest comes before builders in the
    /// parameter list, so callers must pass them in that order.
    /// </summary>
    public void StoreStartingResoucesInfo(int gold, int stones, int joy, int priest, int builders, int time,
        int levelTimeInSecondBest, int levelTimeInSecondMiddle, int timerSoundThreshold, int foodEgg, int rockEgg, int fastUnknownEgg, int slowUnknownEgg)
    {
        mGold = gold;
        mStones = stones;
        mBuilders = builders;
        mPriests = priest;
        mJoy = joy;
        mTime = time;

        // LuckSystem
        mTimeBest = levelTimeInSecondBest;
        mTimeMiddle = levelTimeInSecondMiddle;
        mTimerSoundThreshold = timerSoundThreshold;
        mFoodEgg = foodEgg;
        mRockEgg = rockEgg;
        mFastUnkownEgg = fastUnknownEgg;
        mSlowUnknownEgg = slowUnknownEgg;
    }

    /// <summary>
    /// Replaces the loaded location in RouteEngine with an editable wrapper, so later edits act on
    /// the object RouteEngine actually holds. The wrapper, not the original, is what gets saved.
    /// </summary>
    public void StoreWayPoints(RouteEngine.Location loc)
    {
        // switch object to edit location
        WPAndRoadState.EditLocation loca = new WPAndRoadState.EditLocation(loc);
        // The original is removed before the wrapper is added, so RouteEngine never holds both at
        // once.
        RouteEngine.Remove(loc);
        RouteEngine.Add(loca);
        mWaypointsList.Add(loca);                                       // Keep track
    }

    /// <summary>
    /// Swaps the loaded connection for an editable wrapper in RouteEngine, the same way
    /// StoreWayPoints does for locations, and keeps the wrapper for saving.
    /// </summary>
    public void StoreConnections(RouteEngine.Connection cons)
    {
        //switch object to try to find location corresponding to the loaded position
        WPAndRoadState.EditConnection conn = new WPAndRoadState.EditConnection(cons);
        RouteEngine.Remove(cons);
        RouteEngine.Add(conn);

        mConnectionsList.Add(conn);
    }

    public void StoreObjective(Objective obj)
    {
        mObjectiveList.Add(obj);
    }

    public void StoreConsumable(ConsumablesManager.BonusChoice obj)
    {
        mConsumableList.Add(obj);
    }
    public void StoreHiddenBonus(ConsumablesManager.HiddenItem obj)
    {
        mHiddenBonusList.Add(obj);
    }
    
    public void StoreBuildingInfo(Building b)
    {
        mBuildingsList.Add(b);
    }

    /// <summary>
    /// Sets the GUI list styles and works out where saves go, using the scene's ParamObject.
    /// </summary>
    void Start()
    {
        // Init Selectionlist Style
        SelectList.SetStyles();

        // Requires a scene object named ParamObject with a ParamsObject component; SaveToLocal
        // reads mParams again later.
        mParams = GameObject.Find("ParamObject").GetComponent<ParamsObject>();

        if (mParams.mLoadLevelFromLocalFile)
        {
            // Only the extension is dropped, as SaveLevelToFile adds it: "C:/tmp/my.levels/12.txt"
            // gives "C:/tmp/my.levels/12".
            mLocalFileName = Path.ChangeExtension(mParams.mFilePath, null);
        }

        // Runs after the local-file case, so a built-in level overrides mLocalFileName.
        // mLevelNumber is set only here; TestLevel parses it and the web upload sends it.
        if (mParams.mLoadedFromBuiltInLevel)
        {
            mLocalFileName = mParams.mLevelToLoad.ToString();
            mLevelNumber = mParams.mLevelToLoad.ToString();
        }
    }

    string mLocalFileName = string.Empty;
    string mLevelNumber = string.Empty;

    /// <summary>
    /// Mutes music and picks the first mode. Without network the editor opens on roads and is
    /// marked locked; otherwise it opens on the SVN mode and stays unlocked.
    /// </summary>
    public void Init()
    {
        AudioManager.MuteMusic();

        if (CommandLineArguments.isNoNetwork())
        {
            ChangeState(new WPAndRoadState());
            mSelectedState = eLevelDesignerState.WaypointAndRoadsPlacement;
            // With mLocked true, CheckInputForStateChange lets the user leave modes freely,
            // because the hold on leaving the SVN mode only applies while unlocked.
            mLocked = true;
        }

        else
        {
            ChangeState(new SVNState());
            mSelectedState = eLevelDesignerState.SVNState;
        }

        // Loaded once here, and used by ShowMenu as the selection-grid skin.
        lockedskin = AssetLoader.Load<GUISkin>("LockedSkin");
    }

    // GUI

    void DisableRaycasting()
    {
        // While mRaycastingDisabled is false, this switches raycasting off again on every Update
        // call.
        if (!mRaycastingDisabled)
        {
            RayCasterManager.Instance().mRaycasting = false;
        }
    }

    bool mRaycastingDisabled = false;

    /// <summary>
    /// Draws the mode selection grid and the action buttons at the bottom of the panel. It sets the
    /// click flags that Update reads.
    /// </summary>
    void ShowMenu()
    {
        GUISkin previousSkin = GUI.skin;

        // The locked skin is applied while mLocked is false. The earlier skin is saved first and
        // put back after the grid, so only the grid uses it.
        if (!mLocked)
        {
            GUI.skin = lockedskin;
        }

        string[] stateLabel;

        // Without network the array has 9 slots and no SVN label, so index 9 (SVNState) cannot be
        // picked from the grid.
        if (CommandLineArguments.isNoNetwork())
        {
            stateLabel = new string[9];
        }
        else
        {
            stateLabel = new string[10];
        }

        // Each label goes at the index of its enum member: Deco 0, Objectives 1, Resources 2,
        // Consumable 3, HiddenBonus 4, BGTile 5, Buildings 6, Roads 7, Anim 8, SVN 9. With 4
        // columns, 10 labels make 3 rows in the 80-pixel-high strip.
        stateLabel[5] = "BGTile";
        stateLabel[0] = "Deco";
        stateLabel[1] = "Objectives";
        stateLabel[2] = "Resources";
        stateLabel[6] = "Buildings";
        stateLabel[7] = "Roads";
        stateLabel[8] = "Anim";
        stateLabel[3] = "Consumable";
        stateLabel[4] = "HiddenBonus";

        // optionnal
        if (!CommandLineArguments.isNoNetwork())
        {
            stateLabel[9] = "SVN";
        }

        // construct a selection grid with each item
        mSelectedState = (eLevelDesignerState)GUI.SelectionGrid(
            new Rect(DockingPoint.x, DockingPoint.y + 5, Resolution.x - DockingPoint.x, 80),
            (int)mSelectedState, stateLabel, 4);

        // Restored right after the grid so the buttons below use the caller's skin.
        GUI.skin = previousSkin;

        // GUI.Button returns true only on the pass where it was clicked. These flags are
        // reassigned on every OnGUI, and Update acts on them on its next run.
        mToggleGUI = GUI.Button(new Rect(DockingPoint.x + 30, Resolution.y - 60, 130, 20), "Toggle InGame GUI");
        mToggleGrid = GUI.Button(new Rect(DockingPoint.x + 170, Resolution.y - 60, 130, 20), "Toggle Grid");

        // hide button if ready only
        if (!readOnly)
        {
            // Save and Test Level are drawn only when readOnly is false.
            mSaveToFile = GUI.Button(new Rect(DockingPoint.x + 170, Resolution.y - 110, 130, 40), "Save");
            mTestLevel = GUI.Button(new Rect(DockingPoint.x + 30, Resolution.y - 110, 130, 40), "Test Level");
        }
    }

    public bool readOnly = false;

    /// <summary>
    /// Moves to another mode. The old mode's LeaveState runs before the new one's EnterState, so
    /// the old mode can undo its changes before the new one sets up. Either side may be null.
    /// </summary>
    public void ChangeState( ILevelDesignerState newState )
    {
        if (mCurrentState != null)
        {
            // Make sure to let the previous state restore whatever it changed
            mCurrentState.LeaveState(this);
        }

        // Assigned between the two calls, so inside EnterState the new mode is already the current
        // one.
        mCurrentState = newState;

        if (mCurrentState != null)
        {
            // entering your new levelDesigner State
            mCurrentState.EnterState(this);
        }
    }
    /// <summary>
    /// Contract for an editor mode. Update is called from LevelDesigner.Update, DrawGUI from OnGUI,
    /// and EnterState and LeaveState from ChangeState.
    /// </summary>
    public interface ILevelDesignerState
    {
        void Update(LevelDesigner ui);
        void DrawGUI(LevelDesigner ui);

        void EnterState(LevelDesigner ui);
        void LeaveState(LevelDesigner ui);
    }

    // Empty state

    public class EmptyState : ILevelDesignerState
    {
        /// <summary>
        /// A mode that does nothing. OnGUI returns early while it is active, which BackToMenu uses
        /// to stop drawing while the scene is torn down.
        /// </summary>
        public EmptyState() { }

        public void Update(LevelDesigner ui) { }
        public void DrawGUI(LevelDesigner ui) { }
        public void EnterState(LevelDesigner ui) { }
        public void LeaveState(LevelDesigner ui) { }
    }
    /// <summary>
    /// Null until Init picks the first mode; Update and OnGUI skip the mode calls while it is null.
    /// </summary>
    private ILevelDesignerState mCurrentState = null;

    public ParamsObject mParams;

    /// <summary>
    /// Order per frame: turn off raycasting, run the mode, apply any grid change, then act on the
    /// button flags from the last GUI pass.
    /// </summary>
    void Update()
    {
        DisableRaycasting();

        if (mCurrentState != null)
        {
            mCurrentState.Update(this);
        }

        // Runs after the current mode's Update, so a new choice takes effect from the next frame's
        // mode calls.
        CheckInputForStateChange();

        // SaveLevelToFile sets mSaveToFile back to false, so one click saves once.
        if (mSaveToFile)
        {
            SaveToLocal();
        }

        if (mSaveToWeb)
        {
            SaveToWeb();
        }

        if (mToggleGUI)
        {
            ToggleInGameGUI();
        }

        if (mToggleGrid)
        {
            ToggleGrid();
        }

        if (mTestLevel)
        {
            // mLevelNumber is set only in Start for built-in levels, and int.Parse throws
            // FormatException unless it holds an integer.
            TestLevel(int.Parse(mLevelNumber, CultureInfo.InvariantCulture));
        }

        //quit
        if (Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
        {
            // Fires when Q is newly pressed this frame while left Control and left Alt are held.
            BackToMenu();
        }
    }

    /// <summary>
    /// Switches to EmptyState first, so the current mode's LeaveState runs and OnGUI stops drawing
    /// before CleanUp destroys the scene objects. Then it loads the loader scene.
    /// </summary>
    public void BackToMenu()
    {
        ChangeState(new EmptyState());
        CleanUp();
        Application.LoadLevel("LevelEditorLoader");
    }

    /// <summary>
    /// Starts a separate player process from the working directory and passes it the level as an
    /// argument, e.g. level 12 becomes "Level-12".
    /// </summary>
    public static void TestLevel(int level)
    {
        string levelName = "Level-" + level;

        // On macOS the app bundle is opened through /usr/bin/open with -a, and the level name goes
        // after --args so it reaches the player.
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            string path = System.Environment.CurrentDirectory + "/Player.app";
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "/usr/bin/open";
            process.StartInfo.Arguments = "-a \"" + path + "\" --args " + levelName;
            process.Start();
        }
        else
        {
            // On other platforms Player.exe is started directly with the level name as its only
            // argument.
            string path = System.Environment.CurrentDirectory + "/Player.exe";
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = path;
            process.StartInfo.Arguments = levelName;
            process.Start();
        }
    }

    /// <summary>
    /// Destroys the editor's own objects by name, then clears or destroys every GameObject found in
    /// the scene.
    /// </summary>
    void CleanUp()
    {
        // Destroy Canvas
        Destroy(GameObject.Find("CadreiPad"));
        Destroy(GameObject.Find("CadreIPhone"));

        // Destroy GameObgect
        Destroy(GameObject.Find("LevelDesigner"));
        Destroy(GameObject.Find("LevelDesignerCamera"));
        Destroy(GameObject.Find("ParamObject"));

        // Clean Up Manager
        UnityEngine.Object[] levelobject;
        // Returns every active GameObject in the scene, including ones already queued for
        // destruction above, since Destroy takes effect at the end of the frame.
        levelobject = GameObject.FindSceneObjectsOfType(typeof(GameObject));

        // Erase GameObject
        foreach (GameObject go in levelobject)
        {
            if (go.name.Contains("SpriteSheet") || go.name.Contains("Spritesheet") || go.name.Contains("SpriteSet"))
            {
                go.GetComponent<SpriteManager>().Clear();
            }
            // The else pairs only with the SpriteUpdater check. Updater objects are cleared and
            // kept, and every other object is destroyed, sprite sheets included once their Clear
            // has run.
            if (go.name.Contains("SpriteUpdater"))
            {
                go.GetComponent<SpriteUpdater>().Clear();
            }
            else
            {
                Destroy(go);
            }
        }
    }

    private bool mToggleGUI = false;

    /// <summary>
    /// Flips the simulated iPhone GUI flag, then has both HUD components reposition themselves to
    /// match it.
    /// </summary>
    void ToggleInGameGUI()
    {
        PlatformConfig.SimulateIPhoneGUI = !PlatformConfig.SimulateIPhoneGUI;

        GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>().PositionGUI();
        GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>().PositionGUI();
    }

    private bool mToggleGrid = false;

    /// <summary>
    /// Static because it only forwards to the Grid singleton.
    /// </summary>
    static void ToggleGrid()
    {
        Grid.Instance().ToggleGrid();
    }

    /// <summary>
    /// Turns a new grid choice into a mode change, creating a fresh mode object each time, so a
    /// mode's fields do not survive leaving and re-entering it.
    /// </summary>
    void CheckInputForStateChange()
    {
        if (mSelectedState != mPreviousState)
        {
            // While the SVN mode is active and mLocked is false, the selection is reverted and no
            // mode change happens, so the user stays in the SVN mode until mLocked is set.
            if (mPreviousState == eLevelDesignerState.SVNState && mLocked == false)
            {
                mSelectedState = mPreviousState;
                return;
            }
            switch (mSelectedState)
            {
                case eLevelDesignerState.BgAndTile:
                    {
                        ChangeState(new BgAndTileState());
                    } break;

                case eLevelDesignerState.BuildingPlacement:
                    {
                        ChangeState(new BuildingPlacementState());
                    } break;

                case eLevelDesignerState.DecorationPlacement:
                    {
                        ChangeState(new DecorationPlacementState());
                    } break;

                case eLevelDesignerState.Objectives:
                    {
                        ChangeState(new ObjectivesState());
                    } break;

                case eLevelDesignerState.StartingRessources:
                    {
                        ChangeState(new StartingResourcesState());
                    } break;

                case eLevelDesignerState.WaypointAndRoadsPlacement:
                    {
                        ChangeState(new WPAndRoadState());
                    } break;

                case eLevelDesignerState.DecoAnimPlacement:
                    {
                        ChangeState(new DecoAnimPlacementState());
                    } break;

                case eLevelDesignerState.Consumable:
                    {
                        ChangeState(new ConsumableSelectionState());
                    } break;

                case eLevelDesignerState.HiddenBonus:
                    {
                        ChangeState(new HiddenBonusPlacementState());
                    } break;

                case eLevelDesignerState.SVNState:
                    {
                        ChangeState(new SVNState());
                    } break;
                default: break;
            }
        }

        // Reached whenever no revert happened, so an unchanged selection is not seen as a change
        // on the next frame.
        mPreviousState = mSelectedState;
    }

    /// <summary>
    /// Draws nothing while EmptyState is active. Otherwise it draws the panel background, then the
    /// mode's GUI, then the menu, so the menu sits on top.
    /// </summary>
    void OnGUI()
    {
        if (mCurrentState is EmptyState)
        {
            return;
        }

        // overlay
        GUI.Box(new Rect(
            DockingPoint.x,
            DockingPoint.y,
            Resolution.x - DockingPoint.x,
            Resolution.y - DockingPoint.y),
            string.Empty);

        GUI.Box(new Rect(
           DockingPoint.x,
           DockingPoint.y,
           Resolution.x - DockingPoint.x,
           Resolution.y - DockingPoint.y),
           string.Empty);

        // Leave the UI in it's current state, and let it do it's stuff
        if (mCurrentState != null)
        {
            // Mode controls are drawn before ShowMenu, so the grid and buttons overlap them.
            mCurrentState.DrawGUI(this);
        }

        ShowMenu();
    }

    /// <summary>
    /// Builds the whole level as one LEVEL section holding the subsections in a fixed order,
    /// starting with resources and ending with animated decor, then writes it to the given name
    /// plus ".txt".
    /// </summary>
    void SaveLevelToFile(string filename)
    {
        IList<Node> datatoSave = new List<Node>();

        Node BeginLevelSection = new BeginSectionNode("LEVEL");
        datatoSave.Add(BeginLevelSection);

        // save each part of the level
        AddStartingResToFile(datatoSave);
        AddObjectivesToFile(datatoSave);
        AddConsumablesToFile(datatoSave);
        AddHiddenBonusToFile(datatoSave);
        AddBackgroundToFile(datatoSave);
        AddBuildingsToFile(datatoSave);
        AddDecorsToFile(datatoSave);
        AddWaypointsToFile(datatoSave);
        AddConnectionsToFile(datatoSave);
        AddAnimDecor(datatoSave);

        Node EndLevelSection = new EndSectionNode("LEVEL");
        datatoSave.Add(EndLevelSection);

        // The ".txt" extension is added here, which is why callers pass names without one.
        ConfigManager.saveConfig(datatoSave, filename + ".txt");

        // Clearing the flag here means one click leads to one save, whichever path called this.
        mSaveToFile = false;
    }

    private void SaveToLocal()
    {
        // A level opened from a local file is written back to that file. Otherwise the path is
        // relative to the working directory, for example "SVN/Levels/12.txt" for level 12.
        if (mParams.mLoadLevelFromLocalFile)
        {
            SaveLevelToFile(mLocalFileName);
        }
        else
        {
            SaveLevelToFile("SVN/Levels/" + mParams.mLevelToLoad.ToString());
        }
    }

    /// <summary>
    /// Saves to a temporary local file, posts its contents with the level number, then deletes the
    /// file.
    /// </summary>
    private void SaveToWeb()
    {
        string fileName = "uploadingthisleveltoweb1562512";

        SaveLevelToFile(fileName);

        // upload to web
        uploadFile("http://levels.example/pyramid/upload.php", fileName, mLevelNumber);
        // uploadFile has already read the whole file into the form, so deleting it does not change
        // what is sent.
        File.Delete(fileName + ".txt");

        mSaveToWeb = false;
    }

    /// <summary>
    /// Writes each starting value under a fixed key; with mGold at 150 the section gets Gold = 150.
    /// The egg keys differ from the field names, e.g. mFastUnkownEgg is saved as UnknownFastEgg.
    /// </summary>
    private void AddStartingResToFile(IList<Node> datatoSave)
    {
        // start resource
        Node BeginStartingResoucesSection = new BeginSectionNode("StartingResources");
        datatoSave.Add(BeginStartingResoucesSection);

        Node GoldRessources = new IntNode("Gold", mGold);
        datatoSave.Add(GoldRessources);

        Node StoneRessources = new IntNode("Stones", mStones);
        datatoSave.Add(StoneRessources);

        Node JoyRessources = new IntNode("Joy", mJoy);
        datatoSave.Add(JoyRessources);

        Node BuilderRessources = new IntNode("Builders", mBuilders);
        datatoSave.Add(BuilderRessources);

        Node PriestRessources = new IntNode("Priests", mPriests);
        datatoSave.Add(PriestRessources);

        Node TimeRessources = new IntNode("LevelTimeInSecond", mTime);
        datatoSave.Add(TimeRessources);

        Node TimeRessourcesBest = new IntNode("LevelTimeInSecondBest", mTimeBest);
        datatoSave.Add(TimeRessourcesBest);

        Node TimeRessourcesMiddle = new IntNode("LevelTimeInSecondMiddle", mTimeMiddle);
        datatoSave.Add(TimeRessourcesMiddle);

        Node TimerSoundThreshold = new IntNode("TimerSoundThreshold", mTimerSoundThreshold);
        datatoSave.Add(TimerSoundThreshold);

        Node EggFoodRes = new IntNode("FoodEgg", mFoodEgg);
        datatoSave.Add(EggFoodRes);

        Node EggRockRes = new IntNode("RockEgg", mRockEgg);
        datatoSave.Add(EggRockRes);

        Node EggFastRes = new IntNode("UnknownFastEgg", mFastUnkownEgg);
        datatoSave.Add(EggFastRes);

        Node EggSlowRes = new IntNode("UnknownSlowEgg", mSlowUnknownEgg);
        datatoSave.Add(EggSlowRes);

        Node EndStartingRessourcesSection = new EndSectionNode("StartingResources");
        datatoSave.Add(EndStartingRessourcesSection);
    }


    /// <summary>
    /// Writes one OBJECTIVE section per stored objective, with its description and every
    /// requirement counter under a fixed key.
    /// </summary>
    private void AddObjectivesToFile(IList<Node> datatoSave)
    {
        foreach (Objective obj in mObjectiveList)
        {
            datatoSave.Add(new BeginSectionNode(("OBJECTIVE")));
            datatoSave.Add(new StringNode("DESCRIPTION", obj.Description));
            datatoSave.Add(new IntNode("REQUIRED_GOLD", obj.RequiredGold));
            datatoSave.Add(new IntNode("REQUIRED_STONE", obj.RequiredStone));
            datatoSave.Add(new IntNode("REQUIRED_JOY", obj.RequiredJoy));
            datatoSave.Add(new IntNode("REQUIRED_BUILDER", obj.RequiredBuilder));
            datatoSave.Add(new IntNode("REQUIRED_PRIEST", obj.RequiredPriest));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_1_0", obj.RequiredHouseLevel1_0));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_1_1", obj.RequiredHouseLevel1_1));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_1_2", obj.RequiredHouseLevel1_2));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_1_3", obj.RequiredHouseLevel1_3));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_2_0", obj.RequiredHouseLevel2_0));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_2_1", obj.RequiredHouseLevel2_1));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_2_2", obj.RequiredHouseLevel2_2));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_2_3", obj.RequiredHouseLevel2_3));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_3_0", obj.RequiredHouseLevel3_0));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_3_1", obj.RequiredHouseLevel3_1));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_3_2", obj.RequiredHouseLevel3_2));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_3_3", obj.RequiredHouseLevel3_3));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_4_0", obj.RequiredHouseLevel4_0));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_4_1", obj.RequiredHouseLevel4_1));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_4_2", obj.RequiredHouseLevel4_2));
            datatoSave.Add(new IntNode("REQUIRED_HOUSE_LEVEL_4_3", obj.RequiredHouseLevel4_3));
            datatoSave.Add(new IntNode("REQUIRED_PYRAMID", obj.RequiredSpecialBuilding));
            datatoSave.Add(new IntNode("REQUIRED_QUARRY", obj.RequiredQuarry));
            datatoSave.Add(new IntNode("REQUIRED_MARKET", obj.RequiredMarket));
            datatoSave.Add(new IntNode("REQUIRED_BANK", obj.RequiredBank));
            // REQUIRED_PORT is written as 0 for every objective, whatever the objective holds.
            datatoSave.Add(new IntNode("REQUIRED_PORT", 0));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_01", obj.RequiredEmbellish01));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_02", obj.RequiredEmbellish02));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_03", obj.RequiredEmbellish03));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_04", obj.RequiredEmbellish04));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_05", obj.RequiredEmbellish05));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_06", obj.RequiredEmbellish06));
            datatoSave.Add(new IntNode("REQUIRED_MAMMOTH", obj.RequiredFirstSpruceUp));
            datatoSave.Add(new IntNode("REQUIRED_TRICERATOPS", obj.RequiredSecondSpruceUp));
            datatoSave.Add(new IntNode("REQUIRED_BRIDGE_REPAIRED", obj.RequiredBridgesRepaired));
            datatoSave.Add(new IntNode("REQUIRED_ROCK_OBSTACLE", obj.RequiredRockObstacle));
            datatoSave.Add(new IntNode("REQUIRED_CARNIVOROUS_PLANT", obj.RequiredCarnivorousPlant));
            datatoSave.Add(new IntNode("REQUIRED_FOOD_EGG", obj.RequiredFoodEgg));
            datatoSave.Add(new IntNode("REQUIRED_FAST_EGG", obj.RequiredFastEgg));
            datatoSave.Add(new IntNode("REQUIRED_SLOW_EGG", obj.RequiredSlowEgg));
            datatoSave.Add(new IntNode("REQUIRED_STONE_EGG", obj.RequiredStoneEgg));
            datatoSave.Add(new IntNode("REQUIRED_TREASURE_PLANT", obj.RequiredBeartrapPlant));
            datatoSave.Add(new IntNode("REQUIRED_TREASURE", obj.RequiredTreasure));
            datatoSave.Add(new IntNode("REQUIRED_HIDDEN_TREASURE", obj.RequiredHiddenTreasure));
            datatoSave.Add(new IntNode("REQUIRED_OBJECT_BUILDING", obj.RequiredObjectBuilding));
            datatoSave.Add(new IntNode("REQUIRED_SABER_TOOTH_CLEARED", obj.RequiredSaberToothCleared));
            datatoSave.Add(new IntNode("REQUIRED_PORT_ACTIVATED", obj.RequiredPortActivated));
            datatoSave.Add(new IntNode("REQUIRED_CROCODILE_CLEARED", obj.RequiredCrocodileCleared));
            datatoSave.Add(new IntNode("REQUIRED_SABER_TOOTH_FED", obj.RequiredSaberToothFed));
            datatoSave.Add(new IntNode("REQUIRED_MARKET_DEAL", obj.RequiredMarketDeal));
            datatoSave.Add(new IntNode("REQUIRED_PORT_DEAL", obj.RequiredPortDeal));
            datatoSave.Add(new IntNode("REQUIRED_ANY_EGG", obj.RequiredAnyEgg));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_MARKET", obj.RequiredXGoldFromMarket));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_TEMPLE", obj.RequiredXGoldFromTemple));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_ANY_HARVESTED", obj.RequiredEmbellishAny_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_01_HARVESTED", obj.RequiredEmbellish01_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_02_HARVESTED", obj.RequiredEmbellish02_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_03_HARVESTED", obj.RequiredEmbellish03_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_04_HARVESTED", obj.RequiredEmbellish04_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_05_HARVESTED", obj.RequiredEmbellish05_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_EMBELLISH_06_HARVESTED", obj.RequiredEmbellish06_Harvested));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_ANY", obj.RequiredXGoldFromEmbellishAny));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_01", obj.RequiredXGoldFromEmbellish01));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_02", obj.RequiredXGoldFromEmbellish02));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_03", obj.RequiredXGoldFromEmbellish03));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_04", obj.RequiredXGoldFromEmbellish04));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_05", obj.RequiredXGoldFromEmbellish05));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_FROM_EMBELLISH_06", obj.RequiredXGoldFromEmbellish06));
            datatoSave.Add(new IntNode("REQUIRED_NOMAD_DEALER_PAID", obj.RequiredNomadDealerPaid));
            datatoSave.Add(new IntNode("REQUIRED_NOMAD_DEALER_PAID_IN_GOLD", obj.RequiredNomadDealerPaidInGold));
            datatoSave.Add(new IntNode("REQUIRED_NOMAD_DEALER_PAID_IN_STONE", obj.RequiredNomadDealerPaidInStone));
            datatoSave.Add(new IntNode("REQUIRED_X_GOLD_TO_NOMAD_DEALER", obj.RequiredXGoldNomadDealer));
            datatoSave.Add(new IntNode("REQUIRED_X_STONE_TO_NOMAD_DEALER", obj.RequiredXStoneNomadDealer));
            datatoSave.Add(new IntNode("REQUIRED_ZERO_RESOURCE", obj.RequiredZeroResource));

            datatoSave.Add(new EndSectionNode(("OBJECTIVE")));
        }
    }

    /// <summary>
    /// Writes the texture names collected by StoreBackgroundInfo and the background's world
    /// position. StoreBackgroundInfo must have run first, because mBackground is read here.
    /// </summary>
    private void AddBackgroundToFile(IList<Node> datatoSave)
    {
        datatoSave.Add(new BeginSectionNode(("BACKGROUND")));
        datatoSave.Add(new StringNode("Road", mTextures["Road"] as string));
        datatoSave.Add(new StringNode("Mask", mTextures["Mask"] as string));
        datatoSave.Add(new StringNode("Ground", mTextures["Ground"] as string));
        datatoSave.Add(new StringNode("Water", mTextures["Water"] as string));
        datatoSave.Add(new StringNode("WaterMask", mTextures["WaterMask"] as string));
        // The background position is stored as floats, while buildings, decor and waypoints store
        // integer positions.
        datatoSave.Add(new FloatNode("PosX", mBackground.transform.position.x));
        datatoSave.Add(new FloatNode("PosY", mBackground.transform.position.y));
        datatoSave.Add(new FloatNode("PosZ", mBackground.transform.position.z));
        datatoSave.Add(new EndSectionNode(("BACKGROUND")));
    }

    /// <summary>
    /// Writes each building's type and grid cell, then one entry per instance field listed in its
    /// building info.
    /// </summary>
    private void AddBuildingsToFile(IList<Node> datatoSave)
    {
        foreach (Building b in mBuildingsList)
        {
            datatoSave.Add(new BeginSectionNode(("Building")));
            datatoSave.Add(new StringNode("BuildingType", b.GetBuildingInfo().buildingType));
            datatoSave.Add(new IntNode("PosX", b.GridPosX));
            datatoSave.Add(new IntNode("PosY", b.GridPosY));
            // PosZ is always written as 0 for buildings.
            datatoSave.Add(new IntNode("PosZ", 0));

            // Instance fields
            foreach (string i in b.GetBuildingInfo().InstanceFields)
            {
                AddInstanceFields(datatoSave, b, i);
            }

            datatoSave.Add(new EndSectionNode(("Building")));
        }
    }

    /// <summary>
    /// Each field is a "type:name" pair. "int:Capacity" reads INSTANCE_CAPACITY as an int and
    /// writes it as text under Instance_Capacity. A string without a colon makes p[1] throw
    /// IndexOutOfRangeException.
    /// </summary>
    private static void AddInstanceFields(IList<Node> datatoSave, Building b, string field)
    {
        string value = string.Empty;

        string[] p = field.Split(':');
        // The type match ignores case. Any type other than string, int or float writes an empty
        // value under the field's name.
        switch (p[0].ToLower()) // field type
        {
            case "string":
                value = b.BuildingFunctionnality.GetStringInstanceField("INSTANCE_" + p[1].ToUpper()); 
                break;

            case "int":
                value = b.BuildingFunctionnality.GetIntInstanceField("INSTANCE_" + p[1].ToUpper()).ToString();
                break;

            case "float":
                value = b.BuildingFunctionnality.GetFloatInstanceField("INSTANCE_" + p[1].ToUpper()).ToString();
                break;

            default: break;
        }

        datatoSave.Add(new StringNode("Instance_" + p[1], value));
    }
    
    /// <summary>
    /// Writes each decor sprite's name, position and draw layer.
    /// </summary>
    private void AddDecorsToFile(IList<Node> datatoSave)
    {
        foreach (Sprite d in mDecorList)
        {
            datatoSave.Add(new BeginSectionNode(("DECORS")));
            datatoSave.Add(new StringNode("Sprite", d.Name));
            // The cast truncates toward zero, so a sprite at x = 12.7 is saved at 12.
            datatoSave.Add(new IntNode("PosX", (int)d.GetPosition().x));
            datatoSave.Add(new IntNode("PosY", (int)d.GetPosition().y));
            datatoSave.Add(new IntNode("Layer", d.drawLayer));
            datatoSave.Add(new EndSectionNode(("DECORS")));
        }
    }

    /// <summary>
    /// Each waypoint is saved with its identifier; CONNECTION sections refer to waypoints through
    /// these identifiers.
    /// </summary>
    private void AddWaypointsToFile(IList<Node> datatoSave)
    {
        foreach (RouteEngine.Location loc in mWaypointsList)
        {
            datatoSave.Add(new BeginSectionNode(("WAYPOINT")));
            datatoSave.Add(new StringNode("ID", loc.Identifier));
            datatoSave.Add(new IntNode("PosX", loc.GridPosX));
            datatoSave.Add(new IntNode("PosY", loc.GridPosY));
            datatoSave.Add(new EndSectionNode(("WAYPOINT")));
        }
    }

    /// <summary>
    /// Writes each animated decor with its sounds, movement and timing settings. The position is
    /// shifted from where the sprite sits in its current frame to where the idle frame would sit.
    /// </summary>
    private void AddAnimDecor(IList<Node> datatoSave)
    {
        foreach (DecorAnim da in mDecorAnimList)
        {
            // get overlay anim
            Sprite sprite = da.GetSprite();
            // The position moves by half the gap between the current frame's logical size and the
            // first idle frame's. Current 64x32 and idle 48x32 give a shift of (8, 0).
            Vector2 pos = sprite.GetPosition();
            Vector2 currentSize = sprite.CurrentSpriteoid.logicalSize;
            Vector2 idleSize = sprite.Infos.DefaultAnim.Spriteoids[0].logicalSize;

            // get size difference between the 2 logical size
            Vector2 sizeDif = (currentSize - idleSize) * 0.5f;

            // add to pos
            pos += sizeDif;

            DecorAnimInfo animInfo = da.GetAnimInfo();

            datatoSave.Add(new BeginSectionNode(("DECORS_ANIM")));
            datatoSave.Add(new StringNode("Sprite", animInfo.spriteName));
            datatoSave.Add(new StringNode("Anim", animInfo.animName));
            datatoSave.Add(new StringNode("ActionSound", animInfo.actionSoundName));
            datatoSave.Add(new StringNode("LoopSound", animInfo.loopSoundName));
            datatoSave.Add(new StringNode("RandomSound", animInfo.randomSoundName));
            datatoSave.Add(new IntNode("RandomSoundMinFrequency", animInfo.randomSoundMinFrequency));
            datatoSave.Add(new IntNode("RandomSoundMaxFrequency", animInfo.randomSoundMaxFrequency));
            datatoSave.Add(new IntNode("PosX", (int)pos.x));
            datatoSave.Add(new IntNode("PosY", (int)pos.y));
            datatoSave.Add(new IntNode("DestX", (int)animInfo.destination.x));
            datatoSave.Add(new IntNode("DestY", (int)animInfo.destination.y));
            datatoSave.Add(new FloatNode("Speed", animInfo.speedVariation));
            datatoSave.Add(new IntNode("Layer", animInfo.layer));
            datatoSave.Add(new BoolNode("Loop", animInfo.loop));
            datatoSave.Add(new IntNode("MinFrequency", animInfo.minFrequency));
            datatoSave.Add(new IntNode("MaxFrequency", animInfo.maxFrequency));
            datatoSave.Add(new EndSectionNode(("DECORS_ANIM")));
        }
    }

    /// <summary>
    /// Each connection is saved as the identifiers of its two ends, so they must match the ones
    /// written for the waypoints.
    /// </summary>
    private void AddConnectionsToFile(IList<Node> datatoSave)
    {
        foreach (RouteEngine.Connection con in mConnectionsList)
        {
            datatoSave.Add(new BeginSectionNode(("CONNECTION")));
            datatoSave.Add(new StringNode("LOCATION_1", con.A.Identifier));
            datatoSave.Add(new StringNode("LOCATION_2", con.B.Identifier));
            datatoSave.Add(new EndSectionNode(("CONNECTION")));
        }
    }

    /// <summary>
    /// The node key is the upper-cased consumable type and the value its text form; type "bomb"
    /// with value 3 gives BOMB = "3".
    /// </summary>
    private void AddConsumablesToFile(IList<Node> datatoSave)
    {
        foreach (ConsumablesManager.BonusChoice obj in mConsumableList)
        {
            datatoSave.Add(new BeginSectionNode(("CONSUMABLE")));
            datatoSave.Add(new StringNode(obj.Type.ToUpper(), obj.Value.ToString()));
            datatoSave.Add(new EndSectionNode(("CONSUMABLE")));
        }
    }

    /// <summary>
    /// Every field, position included, is written as a string, using each value's default ToString
    /// formatting.
    /// </summary>
    private void AddHiddenBonusToFile(IList<Node> datatoSave)
    {
        foreach (ConsumablesManager.HiddenItem obj in mHiddenBonusList)
        {
            datatoSave.Add(new BeginSectionNode(("HIDDEN_BONUS")));
            datatoSave.Add(new StringNode("BONUS_TYPE", obj.Type.ToString().ToUpper()));
            datatoSave.Add(new StringNode("VALUE", obj.Value.ToString()));
            datatoSave.Add(new StringNode("POSX", obj.Position.x.ToString()));
            datatoSave.Add(new StringNode("POSY", obj.Position.y.ToString()));
            datatoSave.Add(new EndSectionNode(("HIDDEN_BONUS")));
        }
    }

    /// <summary>
    /// The click flags read by Update. mSaveToFile is cleared by SaveLevelToFile and mSaveToWeb by
    /// SaveToWeb.
    /// </summary>
    private bool mSaveToFile = false;
    private bool mSaveToWeb = false;
    private bool mTestLevel = false;
    /// <summary>
    /// Holds the last upload request so Dispose can release it; a new upload replaces it.
    /// </summary>
    private WWW uploadwww;

    /// <summary>
    /// Posts a form with the level number as FILENAME and the file's full text as "text". The WWW
    /// request starts when it is created, and the file is closed only after that.
    /// </summary>
    void uploadFile(string HTTPAddress, string filename, string levelnumber)
    {
        var form = new WWWForm();
        form.AddField("FILENAME", levelnumber.ToString());
        StreamReader stream = new StreamReader(filename + ".txt");
        form.AddField("text", stream.ReadToEnd());

        uploadwww = new WWW(HTTPAddress, form);
        stream.Close();
        Debug.Log("Saving to : " + uploadwww.url);
    }

    /// <summary>
    /// Dispose(false) releases nothing, so only an explicit Dispose call frees the upload request.
    /// </summary>
    ~LevelDesigner()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the explicit Dispose path, where disposing is true, touches uploadwww. It clears the
    /// field, so a second call does nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing && uploadwww != null)
        {
            uploadwww.Dispose();
            uploadwww = null;
        }
    }

    /// <summary>
    /// Init sets this to true when there is no network; while false, ShowMenu applies lockedskin
    /// and leaving the SVN mode is blocked.
    /// </summary>
    public bool mLocked = false;

    /// <summary>
    /// Loaded in Init; ShowMenu applies it to the selection grid while mLocked is false.
    /// </summary>
    public GUISkin lockedskin;
}
