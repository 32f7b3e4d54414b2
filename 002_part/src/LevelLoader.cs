/*
 * Builds a level from a node list taken from a text asset, a file path or downloaded text, then,
 * when a saved game is being continued, restores resources, buildings, characters, bonuses and
 * collectables from the current profile. Once BuildingsInfoLoaderCompleted runs, the ParamObject
 * settings pick the source, and LoadLevel(int) also starts ActionDoneOnceLevelIsLoaded, which
 * restores the save after an end-of-frame wait. Parsing makes two passes over the same nodes:
 * BakeBackground creates BACKGROUND and DECORS elements, ParseLevel creates the rest, and
 * InitializeBuildings links buildings into the RouteEngine. The static Instance and IsLoaded are
 * set here, and focus loss and Escape are mapped to the pause screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class LevelLoader : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Set in Awake, so it refers to the last LevelLoader that woke.
    /// </summary>
    public static LevelLoader Instance { get; private set; }
    private WWW www = null;
    
	/// <summary>
	/// Level number from the last LoadLevel(int) call, returned by GetCurrentLevel; loads from a
	/// file path leave it unchanged.
	/// </summary>
	private int mCurrentLevel = 0;
    /// <summary>
    /// False from Awake until a parse pass finishes, which happens after OnConfigLoaded has been
    /// sent.
    /// </summary>
    public static bool IsLoaded { get; private set; }

    public readonly string DEV_LOADING_PATH = @"http://dev.studio.example/pyramid/Levels/";
    /// <summary>
    ///       <para>When the game looses the focus - the builtin OnApplicationFocus handler is called, which activates the pause screen</para>
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        // Losing focus asks for a pause; regaining it passes false, which OnApplicationPause
        // ignores, so getting focus back never lifts the pause.
        OnApplicationPause(!focus);
    }

    public void OnApplicationPause(bool pause)
    {
        // Never try to pause during level completion
        if (pause && !PauseManager.Instance().IsPauseActivated() && !ObjectiveManager.LevelCompleted && !ModalScreen.IsScreenVisible && !ConsumablesManager.IsVisible)
        {
            // Reached only when no pause is active and no completion, modal or consumables screen
            // is up, so a pause is not activated twice.
            PauseManager.Instance().ActivatePause();
        }
    }

    public IEnumerator getConfig()
    {
        yield return www;
        
        // The downloaded text is parsed into nodes and passed to ParseConfig, which runs until its
        // first yield before Populate below is called.
        string configstring = www.text; //string from gui designer
        List<Node> config_array = new List<Node>();
        config_array = ConfigManager.getConfig(configstring);
        StartCoroutine(ParseConfig(config_array));
        CharacterManager.Instance().Populate();
    }

    public IEnumerator LoadLevel(TextAsset config_file)
    {
        // This is not an iterator: the asset is parsed when the method is called, and only the
        // returned iterator is deferred.
        return LoadLevel(ConfigManager.getConfig(config_file));
    }

    public IEnumerator LoadLevel(string path)
    {
        // The file is read when this method is called, not when the coroutine starts, so a missing
        // or unreadable path throws here to the caller.
        string str = File.ReadAllText(path);
        return LoadLevel(ConfigManager.getConfig(str));
    }

    public IEnumerator LoadLevel(List<Node> config_array)
    {
        ResourceManager.Instance().ResetAllResourcesToZero();//needed for serialization in editor mode

        // ParseConfigSVN has no yield before its end, so the whole parse, including setting
        // IsLoaded, finishes inside this StartCoroutine call.
        StartCoroutine(ParseConfigSVN(config_array));
        yield return new WaitForEndOfFrame();

        // Put back the actual thing created by the authors
        if(!LoadLevelHelper.ParamObject.mContinueGame || ConfigSwitcher.IsSerializationDisabled)
        {
            // On a continued game RestoreCharacters populates characters later, so the level's own
            // set is populated here only for a fresh start or when serialization is off.
            CharacterManager.Instance().Populate();
        }
    }

    /// <summary>
    /// Same steps as ParseConfig, but without the end-of-frame wait between baking the background
    /// and parsing the rest.
    /// </summary>
    private IEnumerator ParseConfigSVN(List<Node> config_array)
    {
        LevelElementFactory.ResetFactory();
        BakeBackground(config_array);
        ParseLevel(config_array);
        InitializeBuildings();
        if (ConfigSwitcher.IsLevelEditor)
        {
            GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>().Init();
        }

        // SendMessage reaches every component on this GameObject, after the buildings are set up
        // and before IsLoaded turns true.
        SendMessage("OnConfigLoaded");

        PreloadAssets();
        GC.Collect();

        IsLoaded = true;
        yield return new WaitForEndOfFrame();
    }

    public void LoadLevel(int level)
    {
        // Per-level stats and resources are reset and a new consumable manager is spawned before
        // any level data is read.
        MetricsGathering.ResetStats();
        GameAchievements.OnLevelWasLoaded(level);
        Instantiate(AssetLoader.Load<GameObject>("Prefabs/ConsumableManager"));
        mCurrentLevel = level;
        ResourceManager.Instance().ResetAllResourcesToZero();//needed for serialization in editor mode

        if(ConfigSwitcher.IsLoadFromSVN)
        {
            string svn_error = String.Empty;
            // A failed update is only logged; the level is still read from the file on disk, e.g.
            // SVN/Levels/3.txt for level 3.
            if(!SVNUtils.UpdateSvnDatas(out svn_error))
            {
                if(svn_error != null)
                {
                    Debug.LogError(svn_error);
                }
                Debug.LogError("Unable to update level " + level + " from SVN (" + svn_error + ")");
            }
            StartCoroutine(LoadLevel("SVN/Levels/" + level + ".txt"));
        }
        else
        {
            // Otherwise the level comes from the resource asset Levels/<level>, e.g. Levels/3.
            StartCoroutine(LoadLevelFromLocal(level));
        }
        // Started right after the loader, so its first step runs in this same frame, before the
        // loader's end-of-frame waits resume.
        StartCoroutine(ActionDoneOnceLevelIsLoaded());
    }

    private IEnumerator LoadLevelFromLocal(int level)
    {
        TextAsset config_file = AssetLoader.Load<TextAsset>("Levels/" + level);
        List<Node> config_array = new List<Node>();
        // A missing asset leaves the list empty; parsing still runs, creates no elements, and
        // still sets IsLoaded.
        if (config_file != null)
        {
            config_array = ConfigManager.getConfig(config_file);
        }
        // ParseConfig bakes the background now and waits for the end of the frame before parsing
        // the rest.
        StartCoroutine(ParseConfig(config_array));
        yield return new WaitForEndOfFrame();

        // Put back the actual thing created by the authors
        if(!LoadLevelHelper.ParamObject.mContinueGame || ConfigSwitcher.IsSerializationDisabled)
        {
            CharacterManager.Instance().Populate();
        }
    }

    /// <summary>
    /// Finishes a load started by LoadLevel(int): restores a continued game, swaps the loading
    /// labels, sets the level to load next from the profile when there are no arguments, erases the
    /// stored gameplay state and creates a screenshot object on request.
    /// </summary>
    private IEnumerator ActionDoneOnceLevelIsLoaded()
    {
        // Initialize game state
        if (LoadLevelHelper.ParamObject.mContinueGame && !ConfigSwitcher.IsSerializationDisabled)
        {
            // Runs before the first yield, so in the same frame that LoadLevel(int) was called.
            ScenarioManager.Deserialize();
        }
        yield return new WaitForEndOfFrame();

        // After the frame ends, the click prompt is shown and the loading label hidden; each Find
        // is checked because either object may be missing.
        if(GameObject.Find("TIP_CLICK"))
            GameObject.Find("TIP_CLICK").renderer.enabled = true;
        if(GameObject.Find("LOADING"))
            GameObject.Find("LOADING").renderer.enabled = false;
        if (LoadLevelHelper.ParamObject.mContinueGame && !ConfigSwitcher.IsSerializationDisabled)
        {
            // Resources come first, then character manager data, buildings, characters, active
            // characters, bonus, collectables and objective events.
            RestoreResourcesFromSave();
            CharacterManager.Deserialize(); //must be done before building
            RestoreBuildings();
            RestoreCharacters();
            CharacterManager.UpdateActive();
            RestoreBonus();
            RestoreCollectables();
            LoadLevelHelper.ParamObject.mContinueGame = false; //the level has been continued, it is now not necessary to continue again
            ConsumablesManager.Instance().ShowOnLoad = false;
            ObjectiveEventManager.Instance().Deserialize();
        }

        //make sure we have a level to load if loaded while in editor mode
        string[] Args = CommandLineArguments.GetCommandLineArgs();
        if (!ConfigSwitcher.IsLevelEditor)
        {
            // With no command-line arguments outside the editor, the next level falls back to the
            // last level played in the profile's current episode.
            if(Args.Length == 0)
            {
                LoadLevelHelper.ParamObject.mLevelToLoad = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed;
            }
        }
        if(!ConfigSwitcher.IsLevelEditor)
            SaveGameGlobals.Instance.CurrentProfile.Gameplay.Erase(); //erase the level info that we have loaded

        // Args[1] is lower-cased before comparing, so SCREENSHOT or Screenshot also match; no
        // second DelayedScreenshot is made if one already exists.
        if(Args.Length > 1)
        {
            if(Args[1].ToLower() == "screenshot")
            {
                GameObject screenshot = GameObject.Find("DelayedScreenshot");
                if(screenshot == null)
                {
                    screenshot = new GameObject("DelayedScreenshot");
                    screenshot.AddComponent<DelayedScreenshot>();
                }
                else
                {
                    Debug.LogError("SCREENSHOT ALREADEY PRESENT");
                }
            }
        }
    }

    /// <summary>
    /// Clears the bonus selection, then restores a used bonus from its '&amp;'-separated fields, or
    /// if there is none, a selected but unused bonus with its splash icon.
    /// </summary>
    private static void RestoreBonus()
    {
        ConsumablesManager.Instance().SelectedBonus = -1;
        ConsumablesManager.Instance().UsedBonus = null;
        
        if (SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateUsedBonus != string.Empty)
        {
            BaseConsumable.Deserialize(SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateUsedBonus.Split('&'));
        }
        else if (int.Parse(SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSelectedBonus) != -1)
        {
            // The stored selection is text and is parsed again here, e.g. "2" selects bonus 2 and
            // then shows its icon.
            ConsumablesManager.Instance().SelectedBonus = int.Parse(SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSelectedBonus);
            GameObject bonus_icon_splash = new GameObject("ConsumableIcon");
            bonus_icon_splash.AddComponent<ConsumableIconSplash>().spriteName = ConsumablesManager.GetBonusIconSpashSpriteName();
            bonus_icon_splash.GetComponent<ConsumableIconSplash>().RestoreFromSerial();
        }
    }

    /// <summary>
    /// Each saved character is a string of name=value fields joined by ":::", and its ClassType
    /// value selects how CharacterRestorer rebuilds it.
    /// </summary>
    private static void RestoreCharacters()
    {
        // Cleared both before and after, so no lists from an earlier restore remain.
        CharacterRestorer.Clear();
        CharacterManager.Instance().Populate();
        CharacterRestorer.FillCharacterLists();

        for (int i = 0, count = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacterCount; i < count; ++i)
        {
            string a_class_Type = string.Empty;

            string SerialString = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacters[i];
            // StringSplitOptions.None keeps empty fields, e.g. "ClassType=Worker:::X=4" gives
            // "ClassType=Worker" and "X=4".
            string[] tabAttributes = SerialString.Split(new string[] {":::"}, StringSplitOptions.None);

            //extract a_class_Type
            foreach (string line in tabAttributes)
            {
                // Only the text between the first and second '=' is taken as the value; if no
                // ClassType field exists, the empty string is passed on.
                string[] tabFields = line.Split('=');
                if (tabFields[0] == "ClassType")
                {
                    a_class_Type = tabFields[1];
                    break;
                }
            }

            CharacterRestorer.RestoreCharacter(a_class_Type, tabAttributes); 
        }
        CharacterRestorer.Clear();
    }
    
    /// <summary>
    /// Replaces the collectables list with the saved entries; an entry is deserialized only if it
    /// has a ClassType field, whose value is not used here.
    /// </summary>
    private static void RestoreCollectables()
    {
        int nb_item = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCollectableCount;
        ResourceManager.Instance().GetCollectables().Clear();
        string[] tabFields;

        for (int i = 0; i < nb_item; ++i)
        {
            string SerialString = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCollectables[i];
            string[] tabAttributes = SerialString.Split(new string[] {":::"}, StringSplitOptions.None);

            foreach (string line in tabAttributes)
            {
                tabFields = line.Split('=');
                if (tabFields[0] == "ClassType")
                {
                    CollectableItem.Deserialize(tabAttributes);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each saved building, then registers the main building first, obstacles next and the
    /// other buildings last, and recomputes accessibility at the end.
    /// </summary>
    private static void RestoreBuildings()
    {
        int nb_building = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildingCount;
        List<Building> obstacles = new List<Building>();
        List<Building> buildings = new List<Building>();
        Building mainBuilding = null;

        for (int i = 0; i < nb_building; ++i)
        {
            string SerialString = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildings[i];
            string[] tabAttributes = SerialString.Split(new string[] {":::"}, StringSplitOptions.None);

            // The building is created from its mBuildingInfo name, and all saved fields are then
            // applied on top of it.
            string BuildingInfoName = ExtractBuildingInfoName(SerialString);
            Building b = Building.CreateBuildingFromSerial(BuildingInfoName);
            SceneSerializer.Deserialize(tabAttributes, b);
            b.SetBuildingInfo(b.GetBuildingInfo(),true);
            BuildingManager.Instance().AddEnforcedIDBuilding(b); //in case the unique id has changed, this overrides it

            if (b.GetBuildingInfo().buildingTypeID == BuildingTypeID.MainBuilding)
            {
                mainBuilding = b;
                // The main building enters its state before it is added to the routes; the others
                // do so after AddObstacle or AddBuilding and RestoreSerializedValues below.
                mainBuilding.CurrentState.EnterState();
                mainBuilding.CurrentState.OverrideSprite();
            }
            else if (b.GetBuildingInfo().IsObstacle || b.GetBuildingInfo().IsRepairedBridge)
            {
                obstacles.Add(b);
            }
            else
            {
                buildings.Add(b);
            }
        }			    
        AddBuilding(mainBuilding);           

        foreach (Building b in obstacles)
        {
            AddObstacle(b);
            b.RestoreSerializedValues();
            b.CurrentState.EnterState();
            b.CurrentState.OverrideSprite();
        }
        foreach (Building b in buildings)
        {
            AddBuilding(b);
            b.RestoreSerializedValues();
            b.CurrentState.EnterState();
            b.CurrentState.OverrideSprite();
        }   
        BuildingManager.Instance().UpdateAccessibleBuildings();
    }

    /// <summary>
    /// Returns the value of the mBuildingInfo field, e.g.
    /// "ClassType=Hut:::mBuildingInfo=Well:::X=3" gives the substring "mBuildingInfo=Well" and then
    /// "Well".
    /// </summary>
    private static string ExtractBuildingInfoName(string SerialString)
    {
        //extract search engine ID
        string BuildingInfo = string.Empty;//fallback

        int BuildingPos = SerialString.IndexOf("mBuildingInfo");
                
        // If the key, or a ":::" after it, is not found, the empty fallback is returned.
        if (BuildingPos > 0)
        {
            int SeparatorPos = SerialString.IndexOf(":::", BuildingPos);

            if (SeparatorPos > 0)
            {
                BuildingInfo = SerialString.Substring(BuildingPos,SeparatorPos - BuildingPos);
                int EqualSignPos = BuildingInfo.IndexOf('=');
                BuildingInfo = BuildingInfo.Substring(EqualSignPos + 1, BuildingInfo.Length - (EqualSignPos + 1));
            }
        }
        return BuildingInfo;             
    }

    // Restore System.Collections.Generic.Dictionary<string, int> resourcesDictionary from the save
    private static void RestoreResourcesFromSave()
    {
        int gold = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateGold;
        int granite = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateStone;
        int availWorkers = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailableWorkers;
        int totalWorkers = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalWorkers;
        int availPriests = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailablePriests;
        int totalPriests = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalPriests;
        int foodEgg = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateFoodEgg;
        int stoneEgg = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateStoneEgg;
        int slowEgg = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSlowEgg;
        int fastEgg = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateFastEgg;
        int joy = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateJoy;
        float currentTime = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCurrentTime;

        // RestoreResources takes its values in a different order from the reads above (joy third,
        // priests before workers, fast egg before slow egg), so match arguments by parameter when
        // editing.
        ResourceManager.Instance().RestoreResources(gold, granite, joy, availPriests, totalPriests, availWorkers, totalWorkers, foodEgg, stoneEgg, fastEgg, slowEgg);
        ResourceManager.Instance().SetCurrentTime(currentTime);
        ResourceManager.Instance().RestoreTimerRunning();
    }

    private IEnumerator ParseConfig(List<Node> config_array)
    {
        LevelElementFactory.ResetFactory();
        BakeBackground(config_array);
        // Only BACKGROUND and DECORS elements exist until this frame has ended.
        yield return new WaitForEndOfFrame();
        ParseLevel(config_array);
        InitializeBuildings();
        if (ConfigSwitcher.IsLevelEditor)
        {
            GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>().Init();
        }

        SendMessage("OnConfigLoaded");

        PreloadAssets();
        GC.Collect();

        // Set with no final yield, unlike ParseConfigSVN.
        IsLoaded = true;
    }

    private void PreloadAssets()
    {
    }

    /// <summary>
    /// Splits the existing buildings into obstacles and regular buildings, links them into the
    /// RouteEngine only for a fresh game outside the editor, and sets the starting rent progress of
    /// houses in every case.
    /// </summary>
    private static void InitializeBuildings()
    {
        List<Building> obstacles = new List<Building>();

        List<Building> regularBuildings = new List<Building>();
        foreach (Building building in BuildingManager.Instance().GetBuildings())
        {
            if (building.GetBuildingInfo().IsObstacle || building.GetBuildingInfo().IsRepairedBridge)
            {
                obstacles.Add(building);
            }
            else if (!(building.GetBuildingInfo().IsObstacle)) //never init an obstacle even for a non obstacle building, this causes problems on main builing (at this point it does not know to destroy the bulding) the main building may seem completed at mission start
            {
                // Regular buildings at grid (0,0) are logged and left out of both routing and rent
                // progress; obstacles there are still kept.
                if (building.GridPosX == 0 && building.GridPosY == 0)
                {
                    Debug.LogWarning("Building " + building.GetUniqueID () + " is at position (0,0)! Skipping.");
                }
                else
                {
                    regularBuildings.Add(building);
                }
            }
        }

        if (!ConfigSwitcher.IsLevelEditor)
        {
            // A continued game registers its buildings later in RestoreBuildings, so this step is
            // skipped then.
            if (!LoadLevelHelper.ParamObject.mContinueGame || ConfigSwitcher.IsSerializationDisabled)
            {
                foreach (Building building in regularBuildings)
                {
                    AddBuilding(building);
                }
                foreach (Building building in obstacles)
                {
                    AddObstacle(building);
                }
                BuildingManager.Instance().UpdateAccessibleBuildings();
            }
            
        }

        SetInitialRentProgress(regularBuildings);
    }

    /// <summary>
    /// Walks the nodes collecting value nodes by name; each section end other than LEVEL stamps
    /// TYPE with the section name and, except for BACKGROUND and DECORS, creates an element and
    /// clears the collection, e.g. X=3, Y=5 then the end of HOUSE gives {X, Y, TYPE=HOUSE}.
    /// </summary>
    private static void ParseLevel(List<Node> config_array)
    {
        Dictionary<string, Node> node_list = new Dictionary<string, Node>();

        foreach (Node node in config_array)
        {
            if (node is EndSectionNode && node.name != "LEVEL")
            {
                node_list["TYPE"] = new StringNode("TYPE", node.name);

                if (node.name != "BACKGROUND" && node.name != "DECORS")
                {
                    LevelElementFactory.CreateLevelElement(node_list);
                    node_list.Clear();
                }

            }
            else if (node is ValueNode)
            {
                // A repeated name overwrites the earlier value.
                node_list[node.name] = node;
            }
        }
    }

    /// <summary>
    /// Mirror of ParseLevel that creates only BACKGROUND and DECORS elements, then destroys the
    /// camera in the editor or passes the baked sprites to BackgroundBaker in game; the returned
    /// dictionary holds what was collected after the last baked section.
    /// </summary>
    private static Dictionary<string, Node> BakeBackground(List<Node> config_array)
    {
        Dictionary<string, Node> node_list = new Dictionary<string, Node>();

        foreach (Node node in config_array)
        {
            if (node is EndSectionNode && node.name != "LEVEL")
            {
                node_list["TYPE"] = new StringNode("TYPE", node.name);

                if (node.name == "BACKGROUND" || node.name == "DECORS")
                {
                    LevelElementFactory.CreateLevelElement(node_list);
                    node_list.Clear();
                }

            }
            else if (node is ValueNode)
            {
                node_list[node.name] = node;
            }
        }

        if(ConfigSwitcher.IsLevelEditor)
        {
            Destroy(GameObject.Find("AutoAdjustingCamera"));
        }
        else
        {
            GameObject.Find("BackgroundBaker").GetComponent<BackgroundBaker>().OnDecorsLoaded(SpriteSet.mBakedElement);
        }

        return node_list;
    }

    /// <summary>
    /// Links a building to the route network through a new location moved onto the intersection
    /// that FindAndAddIntersection returns for the Bottom direction; thief hideouts and failed or
    /// coinciding intersections leave b.Location unchanged.
    /// </summary>
    private static void AddBuilding(Building b)
    {
        if (b.GetBuildingInfo().buildingTypeID == BuildingTypeID.Thief_Hideout_Monolith ||
            b.GetBuildingInfo().buildingTypeID == BuildingTypeID.Thief_Hideout_Urn)
        {
            return; // There are no actual thieves, therefore they should not connect;
        }

        RouteEngine.Direction Btm = RouteEngine.Direction.Bottom;

        Vector2 building_center = b.GetCenterPositionWithOffset2() + new Vector2(20, 0); // HACK: Since the grid lines don't
        // encompass the map 100%, move intersection points slightly to make sure characters connect to the healing huts etc.
        RouteEngine.Location newBldgLocation = new RouteEngine.Location("B_" + b.name, building_center);
        RouteEngine.Location intersection = RouteEngine.FindAndAddIntersection(newBldgLocation, Btm, b);

        if (intersection == null)
        {
            // This debug code will tell us where any crashing location has been
            Debug.LogError("Failed to create access to building " + b.name + " at " + newBldgLocation.GridCoord);
            return;
        }

        if (newBldgLocation.GridCoord == intersection.GridCoord)
        {
            // Building and intersection are the same location - do not add building
            Debug.LogWarning(b.name + " is on same location as " + intersection.Identifier + intersection.GridCoord);
            return;
        }

        // Set the building location directly on top of the intersection, and use the intersection
        // coordinates
        newBldgLocation.Position = intersection.Position;

        // HACK: Since the main building can get a separate timed build animation, it's building location
        // needs to be shifted upward a little.
        if (b.GetBuildingInfo().buildingTypeID == BuildingTypeID.MainBuilding)
        {
            // The (0, -25) offset is passed through Grid.UnshearCoordinate before it is added to
            // the snapped position.
            Vector2 position_shift = Grid.UnshearCoordinate(-Vector2.up * 25);
            newBldgLocation.Position = newBldgLocation.Position + position_shift;
        }

        b.Location = newBldgLocation;
        RouteEngine.Add(newBldgLocation);
        // The connection is added only after the location itself has been added to the
        // RouteEngine.
        RouteEngine.AddConnection(intersection, newBldgLocation, 0);
    }

    /// <summary>
    /// An obstacle functionality is tried first, then a dealer functionality; a building with
    /// neither adds nothing to the grid.
    /// </summary>
    private static void AddObstacle(Building b)
    {
        // If building is an obstacle, place it on the map's pathfinder grid.
        Building.ObstacleFunctionnality obstacle;

        if (Building.BaseFunctionnality.GetThisFunctionnality(b.BuildingFunctionnality, out obstacle))
        {
            // The returned handle is stored on the functionality, and the building's unique ID is
            // passed as a string.
            obstacle.Obstacle = RouteEngine.AddObstacle(b.GridPosX, b.GridPosY, b.GetUniqueID().ToString());
        }
        else
        {
            Building.DealerFunctionnality df;
            if (Building.BaseFunctionnality.GetThisFunctionnality(b.BuildingFunctionnality, out df))
            {
                df.Obstacle = RouteEngine.AddObstacle(b.GridPosX, b.GridPosY, b.GetUniqueID().ToString());
            }
        }
    }

    // Makes houses start with some ideas or not.
    private static void SetInitialRentProgress(List<Building> buildings)
    {
        // Progress cycles 4/5, 3/5, 2/5, 1/5, 0/5 and repeats: 4 becomes (4+4)%5=3, then 2, 1, 0,
        // and 0 becomes 4 again.
        int chanceToStartWithCar = 4;
        List<Building> accessibleHouses = new List<Building>();
        foreach (Building building in buildings)
        {
            if (!building.IsAccessible()) continue; // builder houses do not inherit state from their ancestors and thus do not have IsAccessible function at this stage and may crash

            if (!building.GetBuildingInfo().IsHouse) continue;
            accessibleHouses.Add(building);
        }

        // Shuffle this list
        for (int i = 0; i < accessibleHouses.Count; i++)
        {
            // Each position is swapped with a random one from the whole list, so which house gets
            // which starting progress changes between loads.
            int n = UnityEngine.Random.Range(0, accessibleHouses.Count);
            Building temp = accessibleHouses[i];
            accessibleHouses[i] = accessibleHouses[n];
            accessibleHouses[n] = temp;
        }

        foreach (Building cur in accessibleHouses)
        {
            cur.SetRentProgress(chanceToStartWithCar/5.0f);
            chanceToStartWithCar = (chanceToStartWithCar + 4 )%5; //Ever 5-th building gets a new car
        }
    }

    public int GetCurrentLevel()
    {
        return this.mCurrentLevel;
    }

    void Start()
    {
        // Level loading here starts only once BuildingsInfoLoaderCompleted is called.
        gameObject.AddComponent<BuildingsInfoLoader>();
    }

    void Awake()
    {
        // Set in Awake so that Start methods in the scene see the instance and an unloaded state.
        LevelLoader.Instance = this;
        IsLoaded = false;
    }

    public void Update()
    {
        HandleEscape();
    }

    public void BuildingsInfoLoaderCompleted()
    {
        // Called only for its effect; the result is discarded before any level load starts.
        Grid.Instance();

        GameObject paramObject = GameObject.Find("ParamObject");
        if (paramObject != null)
        {
            ParamsObject paramsObject = paramObject.GetComponent<ParamsObject>();
            // A local file path takes precedence over mLevelToLoad; this route skips
            // LoadLevel(int), so ActionDoneOnceLevelIsLoaded does not run for it.
            if (paramsObject.mLoadLevelFromLocalFile)
            {
                string filepath = paramsObject.mFilePath;
                StartCoroutine(this.LoadLevel(filepath));
            }
            else
            {
                int level = paramsObject.mLevelToLoad;
                this.LoadLevel(level);
            }
        }
        else
        {
            Debug.LogWarning("No ParamObject Found, Loading Level 1 By Default");
            this.LoadLevel(1);
        }
    }

    /// <summary>
    /// Escape toggles the pause screen, but after level completion it can only lift a pause, not
    /// start one.
    /// </summary>
    private static void HandleEscape()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PauseManager.Instance().IsPauseActivated())
            {
                PauseManager.Instance().DeactivatePause();
            }
            else
            {
                if (!ObjectiveManager.LevelCompleted)
                {
                    PauseManager.Instance().ActivatePause();
                }
            }
        }
    }

    ~LevelLoader()
    {
        // The finalizer passes false, so the www object is not touched here.
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing && www != null)
        {
            www.Dispose();
            www = null;
        }
    }
}
