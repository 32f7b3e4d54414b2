/*
 * Holds the level's buildings in a lazily created singleton keyed by unique integer ID. It answers
 * queries over them: filters by type, accessibility or state, random picks, selection and per-type
 * counts. Update runs in a fixed order: it zeroes the counts touched last time, destroys and
 * removes buildings that report dirty, then recounts and refreshes the HaveFour achievement. House
 * types are treated as consecutive enum ranges ending at a highest state, so counts and last-built
 * lookups for a house state also cover its later states. OnLevelWasLoaded drops the instance, so
 * the next Instance call builds a fresh one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuildingManager
{
	private static BuildingManager mInstance = null;

	/// <summary>
	/// Owns every building by unique ID; IDs come from mIDCount, or from the building itself in
	/// AddEnforcedIDBuilding.
	/// </summary>
	private Dictionary<int, Building> mBuildings;

    /// <summary>
    /// Per type, a one-entry map from the building last recorded by SetLastBuildingByType to the
    /// Time.time of that call.
    /// </summary>
    private Dictionary<BuildingTypeID, Dictionary<Building, float>> mLastBuildingByType = new Dictionary<BuildingTypeID, Dictionary<Building, float>>();

    private List<BuildingTypeID> mEnumValues ;
    /// <summary>
    /// Count per type of accessible buildings outside the Construction family; countChanged holds
    /// the keys incremented since the last reset, so only those need zeroing.
    /// </summary>
    private Dictionary<BuildingTypeID, int> mBuildingsCount;
    private HashSet<BuildingTypeID> countChanged;


    private SetTrigger<BuildingTypeID> haveFourAchievement;
    private SingleTrigger firstSpecialBuildingAchievement;

    /// <summary>
    /// Maps each house state to the last state of its line; IterateHouseStates walks integer values
    /// up to that state, so the states of a line must be consecutive in BuildingTypeID.
    /// </summary>
    Dictionary<BuildingTypeID,BuildingTypeID> HighestStateOfHouseType = new Dictionary<BuildingTypeID, BuildingTypeID>()
    {
        {BuildingTypeID.House01_State1, BuildingTypeID.House01_State4},
        {BuildingTypeID.House01_State2, BuildingTypeID.House01_State4},
        {BuildingTypeID.House01_State3, BuildingTypeID.House01_State4},
        {BuildingTypeID.House01_State4, BuildingTypeID.House01_State4},
        {BuildingTypeID.House02_State1, BuildingTypeID.House02_State4},
        {BuildingTypeID.House02_State2, BuildingTypeID.House02_State4},
        {BuildingTypeID.House02_State3, BuildingTypeID.House02_State4},
        {BuildingTypeID.House02_State4, BuildingTypeID.House02_State4},
        {BuildingTypeID.House03_State1, BuildingTypeID.House03_State4},
        {BuildingTypeID.House03_State2, BuildingTypeID.House03_State4},
        {BuildingTypeID.House03_State3, BuildingTypeID.House03_State4},
        {BuildingTypeID.House03_State4, BuildingTypeID.House03_State4},
        {BuildingTypeID.House04_State1, BuildingTypeID.House04_State4},
        {BuildingTypeID.House04_State2, BuildingTypeID.House04_State4},
        {BuildingTypeID.House04_State3, BuildingTypeID.House04_State4},
        {BuildingTypeID.House04_State4, BuildingTypeID.House04_State4},
    };

    /// <summary>
    /// Static, so it is not reset when OnLevelWasLoaded drops the instance; generated IDs keep
    /// rising from 100 across levels.
    /// </summary>
    static int mIDCount = 100 ;

    public BuildingManager()
    {
        mBuildings = new Dictionary<int, Building>();

        mEnumValues = new List<BuildingTypeID>((BuildingTypeID[])
                                Enum.GetValues(typeof(BuildingTypeID)));
        
        mBuildingsCount = new Dictionary<BuildingTypeID, int>(mEnumValues.Count);
        foreach (BuildingTypeID ID in mEnumValues)
        {
            // check for special
            if(ID.ToString().Contains("Min") || ID.ToString().Contains("Max")
                || ID.ToString().Contains("Count"))
            {
                mBuildingsCount.Remove(ID);
            }
        }
        // Every type whose name contains Min, Max or Count gets no key; all others start at 0, and
        // GetBuildingCount logs an error for a type without a key.
        foreach (BuildingTypeID ID in mEnumValues)
        {
            // check for special
            if(!ID.ToString().Contains("Min") && !ID.ToString().Contains("Max")
                && !ID.ToString().Contains("Count") && !mBuildingsCount.ContainsKey(ID))
            {
                mBuildingsCount.Add(ID, 0);
            }
        }

        countChanged = new HashSet<BuildingTypeID>();

        // In the level editor both achievement triggers stay null, which UpdateBuildingsCount
        // checks before using them.
        if(!ConfigSwitcher.IsLevelEditor)
        {
            haveFourAchievement = AchievementManager.Instance.Get<SetTrigger<BuildingTypeID>>("HaveFour");
            firstSpecialBuildingAchievement = AchievementManager.Instance.Get<SingleTrigger>("FirstSpecialBuilding");
        }
	}

	public static BuildingManager Instance()
	{
		if( null == mInstance ) mInstance = new BuildingManager();
		
		return mInstance;
	}

	/// <summary>
	/// Only clears the reference; the next Instance call constructs a new manager with no
	/// buildings.
	/// </summary>
	public static void OnLevelWasLoaded(int level)
	{
		mInstance = null;
	}

	/// <summary>
	/// Every building draws into one parent named ColliderGroup, so RemoveColliderBox can destroy
	/// them all by finding that name.
	/// </summary>
	public void DisplayColliderBox()
	{
		GameObject colliderGroup = new GameObject("ColliderGroup");
		foreach (Building building in mBuildings.Values)
		{
			building.DrawColliderBox(colliderGroup);
		}
	}

	public static void RemoveColliderBox()
	{
		GameObject colliderGroup = GameObject.Find("ColliderGroup");
		if(colliderGroup != null)
			GameObject.Destroy(colliderGroup);
    }

    /// <summary>
    /// Takes the next generated ID; the indexer would overwrite any existing entry with that ID.
    /// </summary>
    public void AddBuilding(Building building)
    {
        mBuildings[mIDCount] = building;
        building.SetUniqueID(mIDCount);
        ++mIDCount;

        UpdateBuildingsCount();
    }

    /// <summary>
    /// Keeps the building's own ID and moves mIDCount past it, so later AddBuilding calls do not
    /// reuse it. Example: with mIDCount 100, adding ID 250 sets mIDCount to 251.
    /// </summary>
    public void AddEnforcedIDBuilding(Building building)
    {
        mBuildings[building.GetUniqueID()] = building;
        building.SetUniqueID(building.GetUniqueID());

        if (building.GetUniqueID() >= mIDCount)
        {
            mIDCount = building.GetUniqueID() + 1;
        }

        UpdateBuildingsCount();
    }
	
	public void RemoveBuildingByID(int ID)
	{
		mBuildings.Remove(ID);
	}
	
	public Building GetBuildingByID(int ID)
	{
		if (mBuildings.ContainsKey(ID))
			return mBuildings[ID];
		else
			return null;
	}

    /// <summary>
    /// Replaces any earlier entry for the type, so each type remembers just one building.
    /// </summary>
    public void SetLastBuildingByType(BuildingTypeID type, Building building)
    {
        mLastBuildingByType[type] = new Dictionary<Building, float>() { { building, Time.time } };
    }

    /// <summary>
    /// For a house state, compares the recorded buildings of that state and every later state in
    /// its line and returns the most recent one; other types check only the exact type. Returns
    /// null when nothing was recorded.
    /// </summary>
    public Building GetLastBuildingByType(BuildingTypeID type)
    {
        float lastTime = 0;
        Building LastBuilding = null;

        if(HighestStateOfHouseType.ContainsKey(type))
        {
            IterateHouseStates(type, 
                (currType) => { CheckForLastBuilding(ref lastTime, ref LastBuilding, currType); }
            );
        }
        else
        {
            CheckForLastBuilding(ref lastTime, ref LastBuilding, type);
        }
        return LastBuilding;
    }

    private void CheckForLastBuilding(ref float lastTime, ref Building LastBuilding, BuildingTypeID TypeID)
    {
        if (mLastBuildingByType.ContainsKey(TypeID))
        {
            foreach (Building building in mLastBuildingByType[TypeID].Keys)
            {
                // The strict comparison keeps the building found first when two times are equal.
                if (mLastBuildingByType[TypeID][building] > lastTime)
                {
                    LastBuilding = building;
                    lastTime = mLastBuildingByType[TypeID][building];
                }
            }
        }
    }

	public Dictionary<int, Building>.ValueCollection GetBuildings()
	{
		return mBuildings.Values;
	}
	
	public int GetNumberOfHouses()
	{
		int num = 0;
		foreach (Building building in mBuildings.Values)
		{
			if (building.GetBuildingInfo().IsHouse)
				++num;
		}
		return num;
	}
	
	public List<Building> GetListOfActiveEmbelishments()
	{
		List<Building> list = new List<Building>();
		
		foreach (Building building in mBuildings.Values)
		{
			// Flag 0 selects civilization embellishments that are idle or need care, flag 1
			// selects idle trees, and any other value returns an empty list.
			if ((int)ConfigSwitcher.FeatureFlags.EmbellishFlag == 0)
			{
				if (building.CurrentState.BuildingStateID == Building.BuildingStateID.Idle_EmbellishCivillization
                    || building.CurrentState.BuildingStateID == Building.BuildingStateID.Wait_EmbellishCivillizationNeedsCare)
				{
					if (building.IsAccessible())
						list.Add(building);
				}
			}
			else if ((int)ConfigSwitcher.FeatureFlags.EmbellishFlag == 1)
			{
				if (building.CurrentState.BuildingStateID == Building.BuildingStateID.Idle_EmbellishTree)
				{
					if (building.IsAccessible())
						list.Add(building);
				}
			}
		}
		
		return list;
	}
	
	// return all building accessible of the given type
	public List<Building> GetBuildingsOfType(string type, bool mustBeAccessible)
	{
		List<Building> list = new List<Building>();
		foreach (Building building in mBuildings.Values)
		{
			if (building.GetBuildingInfo().buildingType == type)
			{
				if (mustBeAccessible)
				{
					if (building.IsAccessible())
						list.Add(building);
				}
				else
					list.Add(building);
			}
		}
		return list;
	}

	/*
	 * Get a random thief hideout that is available for capture
	 */
	public Building GetRandomThiefHideout(Building BuildingToAvoidIfPossible, BuildingTypeID SpecificType)
	{
		// Only accessible hideouts of the three hideout types are considered.
		List<Building> buildingList = GetThiefHideouts(true);
		List<Building> availableList = new List<Building>();


		foreach(Building b in buildingList)
		{
			Building.ThiefSpawnerFunctionnality tsf = null;
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(b.BuildingFunctionnality, out tsf))
			{
				// Ignore building that are busy and already spawning a thief
				if(tsf.SpawnerLockedByCharacterID == -1 && b != BuildingToAvoidIfPossible)
				{
					// for each required thief type check if the building can be chosen
					if(SpecificType == BuildingTypeID.None || SpecificType == b.GetBuildingInfo().buildingTypeID)
					{
						availableList.Add(b);
					}
				}
			}
		}

		// With no candidate, the building to avoid is returned, which is null when the caller
		// passed null.
		if(availableList.Count == 0)
			return BuildingToAvoidIfPossible;

		// The integer Random.Range excludes its upper bound, so it picks each index from 0 to
		// Count-1.
		return availableList[UnityEngine.Random.Range(0, availableList.Count)];
	}

	public List<Building> GetThiefHideouts(bool MustBeAccessible)
	{
        List<Building> mList = GetBuildingsOfType( BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Thief_Hideout_Monolith).buildingType			, MustBeAccessible);
        mList.AddRange(GetBuildingsOfType(  BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Thief_Hideout_Urn).buildingType			                   , MustBeAccessible));
        mList.AddRange(GetBuildingsOfType(  BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Thief_Hideout_Underwater).buildingType                 , MustBeAccessible));

		return mList;
	}

	
	// return all building accessible of the given type
	public List<Building> GetBuildingsOfType(BuildingTypeID type, bool mustBeAccessible)
	{
		List<Building> list = new List<Building>();
		foreach (Building building in mBuildings.Values)
		{
			if (building.GetBuildingInfo().buildingTypeID == type)
			{
				if (mustBeAccessible)
				{
					if (building.IsAccessible())
						list.Add(building);
				}
				else
					list.Add(building);
			}
		}
		return list;
	}


	public List<Building> GetBuildingsList(bool mustBeAccessible)
	{
		List<Building> list = new List<Building>();
		
		foreach (Building building in mBuildings.Values)
		{
			if(mustBeAccessible)
			{
				if(building.IsAccessible())
					list.Add(building);
			}
			else
				list.Add(building);
		}
		return list;
	}

	public Building GetRandomBuildingOfType(string type, bool mustBeAccessible)
	{
		List<Building> buildingList = GetBuildingsOfType(type, mustBeAccessible);
		// The list must not be empty: Random.Range(0, 0) returns 0, and indexing an empty list
		// throws.
		var rand = UnityEngine.Random.Range(0, buildingList.Count);
		return buildingList[rand];
	}

	public Building GetRandomBuilding(bool mustBeAccessible)
	{
		List<Building> buildingList = GetBuildingsList(mustBeAccessible);
		var rand = UnityEngine.Random.Range(0, buildingList.Count);
		return buildingList[rand];
	}
	
	// -- useful routine
	
	public static RouteEngine.Location GetBuildingLocation(Building building)
	{
        return building.GetLocation();
	}
	
	/// <summary>
	/// Returns the first main building found by its type string, in dictionary order, or null when
	/// there is none.
	/// </summary>
	public static Building GetMainBuilding()
	{
        List<Building> listGetBuildingsOfType = Instance().GetBuildingsOfType("mainbuilding", false);

        if (listGetBuildingsOfType.Count == 0)
        {
            return null;
        }
        else
        {
            return listGetBuildingsOfType[0];
        }
	}
	
	public static RouteEngine.Location GetMainBuildingLocation()
	{
		Building building = GetMainBuilding();
		if (building == null)
            return null;
		return GetBuildingLocation(building);
	}

	// unselect all buildings
	public void UnSelectAllBuildings()
	{
		foreach (Building building in mBuildings.Values)
			building.UnSelect();
	}

	// unselect all buildings except the given one
	public void UnSelectBuildings(int exceptionID)
	{
		foreach (Building building in mBuildings.Values)
		{
			if (building.GetUniqueID() != exceptionID)
				building.UnSelect();
		}
	}
	
	/// <summary>
	/// Returns the ID of the first selected building, or -1 when none is selected.
	/// </summary>
	public int GetSelectedBuilding()
	{
		foreach (Building building in mBuildings.Values)
		{
			if (building.IsSelected())
				return building.GetUniqueID();
		}
		return -1;
	}

	// this is called every update to detect if one of the building has become "dirty"
	public void Update()
	{
        // Counts must be zeroed before the recount, and dirty buildings removed first so they are
        // not counted.
        ResetBuildingCount();
        CleanDirtyBuildings();
        UpdateBuildingsCount();
    }
    void UpdateBuildingsCount()
    {
        HashSet<BuildingTypeID> list = new HashSet<BuildingTypeID>();

        foreach (Building building in mBuildings.Values)
        {
            // recalculate number of accessible buildings
            if (building.CurrentState == null || !building.IsAccessible() || building.CurrentState.BuildingStateFamilyID == Building.BuildingStateFamilyID.Construction)
            {
                continue;
            }

            BuildingInfo info = building.GetBuildingInfo();
            BuildingTypeID buildingTypeID = info.buildingTypeID;

            // During an eater transition the type is stepped back by one, which relies on the
            // previous type sitting directly before the current one in BuildingTypeID.
            Building.EaterFunctionnality eater = null;
            Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out eater);
            //Is eater in transition between Egg or Grass?
            if (eater != null && eater.IsInEaterTransition)
            {
                //previous state is used for the counting as the "current" state for the position array is the next state.
                buildingTypeID -= 1;
            }

            // The achievement set receives the type before the remapping below, while the counts
            // use the remapped type.
            list.Add(buildingTypeID);

            if (info.IsSpecialFinished && firstSpecialBuildingAchievement != null)
            {
                firstSpecialBuildingAchievement.Trigger();
            }

            // Uncovered, repaired or opened variants are counted under their base type, so
            // GetBuildingCount(Beartrap) also includes uncovered beartraps.
            switch(buildingTypeID)
            {
                case BuildingTypeID.Bridge_Repaired:
                    buildingTypeID = BuildingTypeID.Bridge_Obstacle;
                    break;
                case BuildingTypeID.Beartrap_Uncovered:
                    buildingTypeID = BuildingTypeID.Beartrap;
                    break;
                case BuildingTypeID.Treasure_Uncovered:
                    buildingTypeID = BuildingTypeID.Treasure;
                    break;
                case BuildingTypeID.Treasure_Water_Open:
                    buildingTypeID = BuildingTypeID.Treasure_Water_Close;
                    break;
                case BuildingTypeID.Treasure_Hidden_Uncovered:
                    buildingTypeID = BuildingTypeID.Treasure_Hidden;
                    break;
            }

            mBuildingsCount[buildingTypeID]++;

            countChanged.Add(buildingTypeID);
        }

        if (!ConfigSwitcher.IsLevelEditor)
        {
            // HaveFour is restarted and then refilled with the distinct counted types on every
            // call.
            haveFourAchievement.Restart();
            foreach (BuildingTypeID type in list)
            {
                haveFourAchievement.Set(type);
            }
        }
    }

	/// <summary>
	/// IDs are collected first and removed after the loop, because removing from a Dictionary while
	/// enumerating it throws.
	/// </summary>
	private void CleanDirtyBuildings()
	{
        List<int> listCleanDirtyBuilding = new List<int>();

		// clean dirty buildings
		foreach(KeyValuePair<int, Building> pair in mBuildings) {
			if (pair.Value.BuildingIsDirty() == true)
			{
				pair.Value.Destroy();
				listCleanDirtyBuilding.Add(pair.Key);
			}
		}
		
		foreach (int id in listCleanDirtyBuilding)
			mBuildings.Remove(id);
	}

    private void ResetBuildingCount()
    {
        foreach(var key in countChanged)
        {
            mBuildingsCount[key] = 0;
        }
        countChanged.Clear();
    }

	/// <summary>
	/// Unlike GetBuildingCount, scans the live buildings by exact type, with no remapping and
	/// without excluding buildings under construction.
	/// </summary>
	public int GetAccessibleBuildingCount(BuildingTypeID type)
	{
		int num = 0;
		foreach (Building building in mBuildings.Values)
		{
			if(building.GetBuildingInfo().buildingTypeID == type && building.IsAccessible())
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// For a house state, sums the cached counts from that state to the end of its line. Example:
	/// House02_State3 adds the counts of State3 and State4. Other types read one cached entry,
	/// logging an error and returning 0 when it is absent.
	/// </summary>
	public int GetBuildingCount(BuildingTypeID type)
	{
        if(HighestStateOfHouseType.ContainsKey(type))
        {
            int mWantedAmount = 0;

            IterateHouseStates(type,
                (currType) => { mWantedAmount += mBuildingsCount[currType]; }
            );
            return mWantedAmount;
        }

        if (mBuildingsCount.ContainsKey(type))
        {
            return mBuildingsCount[type];
        }
        Debug.LogError("This buildingID not found : " + type.ToString());
        return 0;
    }

    /// <summary>
    /// Inclusive at both ends, so the highest state itself yields exactly one call.
    /// </summary>
    private void IterateHouseStates(BuildingTypeID type, Action<BuildingTypeID> action)
    {
        int upperBound = (int)HighestStateOfHouseType[type];
        int lowerBound = (int)type;
        for (; lowerBound <= upperBound; lowerBound++)
        {
            action((BuildingTypeID)lowerBound);
        }
    }

	/// <summary>
	/// The sound plays at most once per call, and only if a bank had a banking functionnality.
	/// </summary>
	public void AddGoldToSmokers(int goldToAdd)
	{
        bool atLeastOneBankIsFound = false;

		foreach (Building building in mBuildings.Values)
		{
			if(building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank)
			{
				Building.BankingFunctionnality bankingFunctionnality;
				if(Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(building.BuildingFunctionnality,out bankingFunctionnality))
				{
                    atLeastOneBankIsFound = true;

					bankingFunctionnality.AddGoldToSmoker(goldToAdd);
				}				
			}		
		}

        if(atLeastOneBankIsFound)
        {
            AudioManager.PlayOneShotSFX("067_temple_add");
        }
	}


    /// <summary>
    /// If several main buildings exist, the last one enumerated is used; with none, every
    /// accessibility flag is left as it was.
    /// </summary>
    public void UpdateAccessibleBuildings()
    {
        Building mMainBuilding = null;
        //Look for the main building!
        foreach (Building building in mBuildings.Values)
        {
            if (building.GetBuildingInfo().buildingTypeID == BuildingTypeID.MainBuilding)
            {
                mMainBuilding = building;
            }
        }
        
        if (mMainBuilding != null)
        {
            RouteEngine.Location mainBuildingLocation = mMainBuilding.Location;
            foreach (Building building in mBuildings.Values)
            {
                // A building without a location cannot be routed, so it is marked inaccessible.
                if (building.GetLocation() == null)
                {
                    building.SetAccessible(false);
                    continue;
                }

                // A distance of int.MaxValue marks a building with no route to the main building.
                int dist = RouteEngine.Distance(mainBuildingLocation, building.GetLocation());
                if (dist < int.MaxValue)
                { 
                    building.SetAccessible(true);
                }
                else
                {
                    //if we're here, it means we are simply not connected
                    building.SetAccessible(false);
                }
            }
        }
    }

	/// <summary>
	/// Returns true as soon as one bank holds more than zero gold.
	/// </summary>
	public bool IsThereMoneyInSmokers()
	{
		List<Building> buildingList = GetBuildingsOfType("bank", false);
		foreach (Building building in buildingList)
		{
			Building.BankingFunctionnality bankingFunction;
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(building.BuildingFunctionnality, out bankingFunction))
			{
				if(bankingFunction.CurrentBankGoldTotal > 0)
				{
					return true;
				}
			}		
		}

		return false;
	}

	public bool SmokersAreAccessibles()
	{
		List<Building> buildingList = GetBuildingsOfType("bank", false);
		foreach (Building building in buildingList)
		{
			if(! building.IsAccessible())
			{
				return true;
			}		
		}
		
		return false;
	}

	// called when a scenario occur to stop all trade
	public void StopAllMarketAndPortSounds()
	{
		foreach (Building building in mBuildings.Values)
		{
			Building.TradingFunctionnality tradingFunctionnality;
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingFunctionnality>(building.BuildingFunctionnality, out tradingFunctionnality))
			{
				tradingFunctionnality.StopTrade();
            }
        }
    }

    //forces all buildings having an Iphone up so it is on top of everything for demos.
    public void ForceIPhonePosition()
    {
        foreach (Building building in mBuildings.Values)
        {
            building.ForceIPhonePosition();
        }
    }
}
