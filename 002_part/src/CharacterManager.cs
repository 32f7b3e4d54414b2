/*
 * Keeps a fixed pool of characters (workers, priests, thieves, mummies) and sends them from
 * buildings to target buildings. Populate creates the whole pool once per level and enables as
 * many workers and priests as ResourceManager reports. Dispatch requests reserve resources, then
 * pick either a hidden pooled character or one already walking home empty-handed. Characters
 * report activity changes through AddActive/RemoveActive, which are buffered and applied at the
 * start of Update before active characters are stepped. Priest requests that cannot be served
 * right away are queued and retried in Update. The manager also tracks the outfit ("spruce")
 * level, which sets a speed multiplier and is saved in the profile.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class CharacterManager
{
	/// <summary>
	/// Fixed pool sizes for NPCs: Populate creates and enables exactly this many thieves and
	/// mummies.
	/// </summary>
	const int MaxThievesCount = 20;
	const int MaxMummyCount = 20;
	SpruceType mCurrentSpruceType = SpruceType.SpruceType_None;
	/// <summary>
	/// Spruce type chosen but not yet applied; SpruceAllCharacters clears it whenever it runs.
	/// </summary>
	SpruceType mPendingSpruceUp = SpruceType.SpruceType_None;
	SpruceType mPreviousSpruceType = SpruceType.SpruceType_None;
	private List<Character>		mCharacters			= new List<Character>();

	/// <summary>
	/// Characters that Update steps each frame; most lookups and cancels search only this set, not
	/// the full pool.
	/// </summary>
	HashSet<Character> activeCharacters = new HashSet<Character>();
	/// <summary>
	/// Pending additions and removals buffered by AddActive/RemoveActive; Update applies them
	/// before it enumerates activeCharacters, because changing a HashSet during foreach throws.
	/// </summary>
	List<Character> newActive = new List<Character>();
	List<Character> newInactive = new List<Character>();

	/// <summary>
	/// Non-generic queue of QueueInfo objects for priest requests; each destination building
	/// appears at most once.
	/// </summary>
	System.Collections.Queue mPriestQueue			= new System.Collections.Queue();
			
	/// <summary>
	/// Characters shown by scenario commands; "hidecharacter" cancels them all, and the list is
	/// never cleared.
	/// </summary>
	List<Character> mDispatchedCharacters = new List<Character>();

	/// <summary>
	/// Multipliers read once from GlobalConfig when the manager is built; GetCharacterTypeSpeedup
	/// returns them for the first and second spruce sets.
	/// </summary>
	private float mFirstSetSpeedup = 1f;
	private float mSecondSetSpeedup = 1f;

	/// <summary>
	/// One deferred dispatch request, replayed by DequeueCharacter as a DispatchCharacter call with
	/// the same arguments.
	/// </summary>
	private class QueueInfo
	{
		public CharacterType type;
		public Character.ActionType action;
		public int numberToDispatch;
		public int destinationBuildingID;
	}
	
	/// <summary>
	/// Private so that only Instance() creates the manager; each new instance registers its own
	/// scenario-command handler.
	/// </summary>
	private CharacterManager()
	{
		GlobalConfig	gc = GlobalConfig.GetOrCreate();
		mFirstSetSpeedup = gc.GetFloatValue("CAMEL_CONSTRUCTION_SPEEDUP");
		mSecondSetSpeedup = gc.GetFloatValue("ELEPHANT_CONSTRUCTION_SPEEDUP");

		ScenarioManager.RegisterCommand(new ScenarioManager.ScenarioCommandDelegate(this.OnScenarioCommand));
	}
	
	private static CharacterManager mCharacterManager = null;
		
	/// <summary>
	/// Returns the live pool list, not a copy, so callers see and share its contents.
	/// </summary>
	public List<Character> GetCharacters()
	{
		return mCharacters;
	}
	
	/// <summary>
	/// Builds a new list of pool members that are of type T; with active true, only characters in
	/// CharacterStateInactive are skipped (invisible or unavailable ones are kept).
	/// </summary>
	public List<T> GetCharacters<T>(bool active) where T : Character
	{
		List<T> characters = new List<T>();
		foreach (Character c in mCharacters)
		{
			if (active && c.State is Character.CharacterStateInactive)
				continue;
			
			T typedChar = c as T;
			if (typedChar != null)
			{
				characters.Add(typedChar);
			}
		}
		return characters;
	}

	public SpruceType GetPendingSpruceUpType ()
	{
		return mPendingSpruceUp;
	}

	public void SetPendingSpruceUpType (SpruceType type)
	{
		mPendingSpruceUp = type;
	}

	/// <summary>
	/// Lazy singleton; the static helpers (UpdateActive, AddActive, RemoveActive) read
	/// mCharacterManager directly and need this to have been called first.
	/// </summary>
	public static CharacterManager Instance ()
	{
		if (mCharacterManager == null)
		{
			mCharacterManager = new CharacterManager();
		}
		return mCharacterManager;
	}
	
	/// <summary>
	/// Call once per level on a fresh manager: it appends to mCharacters and only logs, without
	/// clearing, if the pool is already filled.
	/// </summary>
	public void Populate()
	{
		// Resets the static counters shared by all characters before the new pool is built.
		Character.mWalkSoundPlaying = 0;
		Character.CharacterStateInAction.WorkingCharacter = 0;
		if (mCharacters.Count > 0)
		{
			Debug.LogError("CharacterManager is already filled!");
		}

		MainBuildingBuildingInfo data = BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo;

		// Creates one slot per building capacity (MaximumWorker, MaximumPriest), then
		// AddCharacters enables only as many as the player owns. For example, MaximumWorker 5 with
		// GetBuilders() 3 leaves 2 workers unavailable.
		for (int i = 0; i < data.MaximumWorker; i++)
		{
			mCharacters.Add(Character.CreateCharacter(CharacterType.CharacterType_Worker, i));
		}
		for (int i = 0; i < data.MaximumPriest; i++)
		{
			mCharacters.Add(Character.CreateCharacter(CharacterType.CharacterType_Priest, i));
		}	
		
		// Instantiate NPCs
		for (int i = 0; i < MaxThievesCount; i++)
		{
			mCharacters.Add( Character.CreateCharacter(CharacterType.CharacterType_Thief, i) );
		}
		
		for (int i = 0; i < MaxMummyCount; i++)
		{
			mCharacters.Add( Character.CreateCharacter(CharacterType.CharacterType_Mummy, i) );
		}

		this.AddCharacters<WorkerCharacter>(ResourceManager.Instance().GetBuilders());
		this.AddCharacters<PriestCharacter>(ResourceManager.Instance().GetPriests());
		this.AddCharacters<ThiefCharacter>(MaxThievesCount);
		this.AddCharacters<MummyCharacter>(MaxMummyCount);
	}
	
	/// <summary>
	/// Drops the singleton so the next Instance() call builds a new manager for the new level.
	/// </summary>
	public static void OnLevelWasLoaded(int level)
	{
		mCharacterManager = null;
	}

	/// <summary>
	/// Cancels up to nbToRemove eater characters heading to building buildID, in HashSet order.
	/// Characters whose EaterID is listed in the building's EaterCharactersID are skipped. If
	/// nbToRemove is 0 or less, the count never equals it after the first increment, so every match
	/// is cancelled.
	/// </summary>
	public void RemoveEaterCharacters (int nbToRemove, int buildID)
	{
		int count = 0;
		foreach (Character c in activeCharacters)
		{
			if (c.InEaterMode() && c.GetDestination().GetUniqueID() == buildID)
			{
				Building.EaterFunctionnality eater = null;
				Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(c.GetDestination().BuildingFunctionnality, out eater);
				if (eater != null && eater.EaterCharactersID.Contains(c.EaterID))
				{
					continue;
				}

				// A character still running is cancelled with true, one already at the building
				// with false; the same split is used in the two methods below.
				if (c.State is Character.CharacterStateRunning)
				{
					c.CancelEaterAction(true);
				}
				else
				{
					c.CancelEaterAction(false);
				}
				
				count++;
				if (count == nbToRemove)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Cancels every eater character targeting buildID and first lowers the building's
	/// dispatched-eater count by one for each.
	/// </summary>
	public void RemoveAllEaterCharacter (int buildID)
	{
		foreach (Character c in activeCharacters)
		{
			if (c.InEaterMode() && c.GetDestination().GetUniqueID() == buildID)
			{
				Building actualBuilding = BuildingManager.Instance().GetBuildingByID(buildID);
				Building.EaterFunctionnality eater = null;

				if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(actualBuilding.BuildingFunctionnality, out eater))
				{
					eater.SetDispatchedCharacter(c, -1);
				}

				if (c.State is Character.CharacterStateRunning)
				{
					c.CancelEaterAction(true);
				}
				else
				{
					c.CancelEaterAction(false);
				}
			}
		}
	}

	/// <summary>
	/// Removes at most one eater from buildID. It prefers a character still running there and
	/// otherwise takes one in action; in each pass the last match found in set order wins.
	/// </summary>
	public void RemoveEaterCharacter (int buildID)
	{
		Character charactertoRemove = null;
		
		foreach (Character c in activeCharacters)
		{
			if (c.InEaterMode() && c.State is Character.CharacterStateRunning && c.GetDestination().GetUniqueID() == buildID)
			{
				charactertoRemove = c;
			}
		}

		if (charactertoRemove != null)
		{
			Building actualBuilding = BuildingManager.Instance().GetBuildingByID(buildID);
			Building.EaterFunctionnality eater = null;
			// The cancel happens only inside this check, so nothing is cancelled if the building
			// has no eater functionality.
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(actualBuilding.BuildingFunctionnality, out eater))
			{
				eater.SetDispatchedCharacter(charactertoRemove, -1);
				charactertoRemove.CancelEaterAction(true);
			}
		}
		else
		{
			foreach (Character c in activeCharacters)
			{
				if (c.InEaterMode() && c.State is Character.CharacterStateInAction && c.GetDestination().GetUniqueID() == buildID)
				{
					charactertoRemove = c;
				}
			}

			if (charactertoRemove != null)
			{
				Building actualBuilding = BuildingManager.Instance().GetBuildingByID(buildID);
				Building.EaterFunctionnality eater = null;
				if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(actualBuilding.BuildingFunctionnality, out eater))
				{
					eater.SetDispatchedCharacter(charactertoRemove, -1);
					charactertoRemove.CancelEaterAction(false);
				}
			}
		}

	}

	/// <summary>
	/// Sends one character from the main building and flags it as an eater; returns false when
	/// resources could not be reserved.
	/// </summary>
	public bool DispatchEaterCharacter(CharacterType type, Character.ActionType action, int destinationBuildingID)
	{
		Character newCharacter;
		if (DispatchCharacter(type, action, 1, BuildingManager.GetMainBuilding().GetUniqueID(), destinationBuildingID, out newCharacter))
		{	
			newCharacter.SetEater();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Requests for a destination already queued are dropped, whatever their type or action.
	/// </summary>
	public void EnqueueCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int destinationBuildingID)
	{
		QueueInfo info = new QueueInfo();
		info.type = type;
		info.action = action;
		info.numberToDispatch = numberToDispatch;
		info.destinationBuildingID = destinationBuildingID;
		
		//check if we're not adding any dup
		foreach (QueueInfo data in this.mPriestQueue)
		{
			if (data.destinationBuildingID == destinationBuildingID)
			{
				return;
			}
		}
		
		// The metric event fires only when the queue goes from empty to non-empty.
		if (this.mPriestQueue.Count == 0)
		{
			InGameMetrics.Instance().EventOnPriestEnQueued();
		}

		this.mPriestQueue.Enqueue(info);
	}
	
	/// <summary>
	/// Only priests are handled. One queued request is tried when a priest is free. A request whose
	/// building is gone or has left WaitRentState is dequeued and discarded.
	/// </summary>
	public void DequeueCharacter(CharacterType type)
	{
		switch (type)
		{
		case CharacterType.CharacterType_Priest:
			if (this.mPriestQueue.Count > 0 && ResourceManager.Instance().GetAvailablePriests() > 0)
			{
				QueueInfo info = this.mPriestQueue.Dequeue() as QueueInfo;
				if (info == null)
					break;
	
				Building building = BuildingManager.Instance().GetBuildingByID(info.destinationBuildingID);
				if (building != null && building.CurrentState is Building.WaitRentState)
				{
					(building.CurrentState as Building.WaitRentState).SetCharacterActionOnBuilding(Character.ActionType.CharacterAction.Collect);
				
					this.DispatchCharacter(info.type, info.action, info.numberToDispatch, info.destinationBuildingID);
				}
			}
			break;
		}
	}

	public bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int destinationBuildingID)
	{
		return this.DispatchCharacter(type, action, numberToDispatch, BuildingManager.GetMainBuilding().GetUniqueID(), destinationBuildingID);
	}

	public bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int sourceBuildID, int destinationBuildingID)
	{
		Character newCharacter;
		if (DispatchCharacter(type, action, numberToDispatch, sourceBuildID, destinationBuildingID, out newCharacter))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Counts characters of this type walking home or in a delayed action with empty hands;
	/// DispatchCharacter treats them as already accounted for among the available ones.
	/// </summary>
	int GetAvailableBackToHomeCharacter(CharacterType Type)
	{
		int itemCount = 0;
		foreach(Character c in mCharacters)
		{
			if(c.GetCharacterType() == Type)
			{
				if((c.State is Character.CharacterStateRunning_Backhome || c.State is Character.CharacterDelayAction))
				{
					if(!c.CarriesStuff)
					{
						itemCount++;
					}
				}
			}			
		}
		return itemCount;	
	}
	
	
	/// <summary>
	/// Reserves numberToDispatch resources, then picks a character in each loop iteration. It
	/// returns true once the reservation succeeds, even if some iterations find no character.
	/// newCharacter ends as the pick of the last iteration. With forceIdleChar true, the level
	/// timer is left alone.
	/// </summary>
	bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch,
		                   int sourceBuildID, int destinationBuildingID, out Character newCharacter, bool forceIdleChar = false)
	{
		newCharacter = null;
		int itemCount = GetAvailableBackToHomeCharacter(type);

		int available = 0;
		bool okToContinue = false;
		
		// UseBuilder/UsePriests decide okToContinue; thieves and mummies are always allowed.
		if (type == CharacterType.CharacterType_Worker)
		{
			MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Character_Action);
			available = ResourceManager.Instance().GetAvailableBuilders();
			okToContinue = ResourceManager.Instance().UseBuilder(numberToDispatch);
		}
		else if (type == CharacterType.CharacterType_Priest)
		{
			if (action.Type == (int)Character.ActionType.CharacterAction.Collect)
			{
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Collect);
			}
			else
			{
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Character_Action);
			}
			available = ResourceManager.Instance().GetAvailablePriests();
			okToContinue = ResourceManager.Instance().UsePriests(numberToDispatch);
		}
		else if (type == CharacterType.CharacterType_Thief)
		{
			MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Thief_Dispatched);
			okToContinue = true;
			available = MaxMummyCount;
		}
		else if (type == CharacterType.CharacterType_Mummy)
		{
			okToContinue = true;
			available = MaxMummyCount;
		}
		
		RouteEngine.Location dest = BuildingManager.Instance().GetBuildingByID(destinationBuildingID).Location;
		
		if (okToContinue)
		{
			for (int i = 0; i < numberToDispatch; i++)
			{
				newCharacter = null;
				int minimumDist = int.MaxValue;
				int count = 0;
				int tempDist = -1;
		
				// Hidden pool characters are searched only when not all available units are
				// returning ones. For example, with available 3 and itemCount 3, only characters
				// heading home are considered.
				if (available - itemCount > 0)
				{
					foreach (Character c in mCharacters)
					{
						if ((c.State is Character.CharacterStateInvisible) ||
							(c.PreviousState is Character.CharacterStateInvisible))
						{
							if (c.GetCharacterType() == type)
							{
								// Takes the first hidden character of the type in mCharacters
								// order (the break below ends the scan), and its distance becomes
								// the value the next loop must meet or beat.
								if (tempDist == -1)
									tempDist = RouteEngine.Distance(c.PrevLocation, dest);
								if (tempDist <= minimumDist)
								{
									minimumDist = tempDist;
									newCharacter = c;
									if (BigBrother.Instance().IsAlreadyUnderInvestation(newCharacter))
									{
										Building b = BigBrother.Instance().GetTerroristPreviouslyTarget(newCharacter);
										Debug.LogError("He/She is a TERRORIST: " + newCharacter.name + " previous target is : "+ b.GetUniqueID() + " and new target is "+ destinationBuildingID);
										Debug.Break();
										
										
									}
								}
								count++;
								
							}
						}
				
						if (newCharacter != null)
						{
							if (!this.activeCharacters.Contains(newCharacter))
							{
								this.activeCharacters.Add(newCharacter);
							}
							break;
						}
					}
				}
				
				//for workers and priests heading back home
				foreach (Character tmp in this.activeCharacters)
				{
					if (tmp.GetCharacterType() == CharacterType.CharacterType_Worker && type == CharacterType.CharacterType_Worker)
					{
						if ((tmp.State is Character.CharacterStateRunning_Backhome || tmp.State is Character.CharacterDelayAction) && tmp.CarriesStuff == false)
						{
							int dist = RouteEngine.Distance(tmp.PrevLocation, dest);
							if (dist <= minimumDist)
							{
								minimumDist = dist;
								newCharacter = tmp;
								if (BigBrother.Instance().IsAlreadyUnderInvestation(newCharacter))
								{
									Building b = BigBrother.Instance().GetTerroristPreviouslyTarget(newCharacter);
									Debug.LogError("He/She is a TERRORIST: " + newCharacter.name + " previous target is : "+ b.GetUniqueID() + " and new target is "+ destinationBuildingID);
									Debug.Break();
									
								}
							}
							count++;
						}
						else if (((tmp.PreviousState is Character.CharacterStateRunning_Backhome) || (tmp.PreviousState is Character.CharacterStateInvisible)) && tmp.CarriesStuff == false)
						{
							int dist = RouteEngine.Distance(tmp.PrevLocation, dest);
							if (dist <= minimumDist)
							{
								minimumDist = dist;
								newCharacter = tmp;
								if (BigBrother.Instance().IsAlreadyUnderInvestation(newCharacter))
								{
									
									Building b = BigBrother.Instance().GetTerroristPreviouslyTarget(newCharacter);
									Debug.LogError("He/She is a TERRORIST: " + newCharacter.name + " previous target is : "+ b.GetUniqueID() + " and new target is "+ destinationBuildingID);
									Debug.Break();
									
								}
							}
							count++;
						}
					}
					else if(tmp.GetCharacterType() == CharacterType.CharacterType_Priest && type == CharacterType.CharacterType_Priest)
					{
						if ((tmp.State is Character.CharacterStateRunning_Backhome || tmp.State is Character.CharacterDelayAction) && tmp.CarriesStuff == false)
						{
							int dist = RouteEngine.Distance(tmp.PrevLocation, dest);
							if (dist <= minimumDist)
							{
								minimumDist = dist;
								newCharacter = tmp;

								if (BigBrother.Instance().IsAlreadyUnderInvestation(newCharacter))
								{
									
									Building b = BigBrother.Instance().GetTerroristPreviouslyTarget(newCharacter);
									Debug.LogError("He/She is a TERRORIST: " + newCharacter.name + " previous target is : "+ b.GetUniqueID() + " and new target is "+ destinationBuildingID);
									Debug.Break();
									
								}
							}
							count++;
						}
					}
					
				}
			
				if (newCharacter != null)
				{
					// i and numberToDispatch are passed on, so each character knows its index
					// within the group.
					newCharacter.Dispatch(action, sourceBuildID, destinationBuildingID, i, numberToDispatch);
					BigBrother.Instance().AddCharacterToSuspectList(newCharacter, destinationBuildingID);
					if(!forceIdleChar)
					{
						// The level timer starts on a real dispatch unless the TimePause bonus is
						// active.
						if (!ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.TimePause))
							ResourceManager.Instance().StartLevelTimer(true);
					}
				}
				else
				{
					Debug.LogError("No character found for dispatch.");
				}
				
				Building bu = BuildingManager.Instance().GetBuildingByID(destinationBuildingID);
				Building.EaterFunctionnality eater = null;
				// Adds one to the destination's dispatched-eater count on every iteration when the
				// building has eater functionality.
				if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(bu.BuildingFunctionnality, out eater))
				{
					eater.SetDispatchedCharacter(newCharacter, 1);
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Cancels workers and priests bound for the building with uniqueID, but only those running,
	/// waiting for a worker or stunned.
	/// </summary>
	public void CancelAnyAction(int uniqueID)
	{
		foreach (Character c in this.activeCharacters)
		{
			// skip thieves & mummies
			if (c is ThiefCharacter || c is MummyCharacter)
			{
				continue;
			}
			
			if (c.GetDestination() != null && c.GetDestination().GetUniqueID() == uniqueID)
			{
				if (c.State is Character.CharacterStateRunning || c.State is Character.CharacterStateWaitingWorker || c.State is Character.CharacterStunAction)
				{
					c.CancelAction();
				}
			}
		}
	}

	/// <summary>
	/// Per-frame step: apply buffered active-set changes, update each active character's state,
	/// then retry queued requests.
	/// </summary>
	public void Update()
	{
		//remove the newly unactive
		foreach (Character c in this.newInactive)
		{
			if (this.activeCharacters.Contains(c))
			{
				this.activeCharacters.Remove(c);
			}
		}

		//add the newly actives
		foreach (Character c in this.newActive)
		{
			if (!this.activeCharacters.Contains(c))
			{
				this.activeCharacters.Add(c);
			}
		}

		this.newInactive.Clear();
		this.newActive.Clear();

		// Time has stopped. Must update everything so that they stand on the right state.
		if (ObjectiveManager.LevelCompleted)
		{
			// When the level is completed, every pool character is added, so all of them are
			// stepped into their final state.
			this.activeCharacters.UnionWith(this.mCharacters);
		}

		foreach(Character c in this.activeCharacters)
		{
			c.UpdateState();
		}

		// Each hidden character triggers one dequeue attempt for its own type. This allows several
		// queued priest requests per frame, limited by the free priests.
		List<Character> tmpCharacters = new List<Character>(mCharacters);
		System.Collections.Generic.IEnumerator<Character> characterIterator = tmpCharacters.GetEnumerator();
		while (characterIterator.MoveNext())
		{
			if (characterIterator.Current.State is Character.CharacterStateInvisible)
			{
				DequeueCharacter(characterIterator.Current.GetCharacterType());
			}
		}
	}

	/// <summary>
	/// Inactive characters are included (active false). Workers and priests are notified through
	/// their current state object; thieves and mummies through their own method.
	/// </summary>
	public void OnLevelCompleted ()
	{
		List<WorkerCharacter> workers = GetCharacters<WorkerCharacter>(false);
		List<PriestCharacter> priests = GetCharacters<PriestCharacter>(false);
		List<ThiefCharacter> thieves = GetCharacters<ThiefCharacter>(false);
		List<MummyCharacter> mummys = GetCharacters<MummyCharacter>(false);
		
		for (int i = 0; i < workers.Count; ++i)
		{
			workers[i].State.LevelCompleted(workers[i]);
		}
		for (int i = 0; i < priests.Count; ++i)
		{
			priests[i].State.LevelCompleted(priests[i]);
		}
		for (int i = 0; i < thieves.Count; ++i)
		{
			thieves[i].LevelCompleted();
		}
		for (int i = 0; i < mummys.Count; ++i)
		{
			mummys[i].LevelCompleted();
		}
	}
	
	/// <summary>
	/// Resets only the current type; the previous and pending values are kept.
	/// </summary>
	public void CancelSpruceUp ()
	{
		this.mCurrentSpruceType = SpruceType.SpruceType_None;
	}
	
	/// <summary>
	/// The pending spruce value is cleared even when a change from the second set back to the first
	/// is refused.
	/// </summary>
	public void SpruceAllCharacters (SpruceType spruceToType)
	{
		this.mPendingSpruceUp = SpruceType.SpruceType_None;
				
		if(spruceToType == SpruceType.SpruceType_FirstSet && this.mCurrentSpruceType == SpruceType.SpruceType_SecondSet)
		{
			// Cannot go back from 2nd to 1st
			return;
		}
		// The old type is saved before it is overwritten, so GetPreviousSpruceType reports the
		// level just left.
		this.mPreviousSpruceType = this.mCurrentSpruceType;
		this.mCurrentSpruceType = spruceToType;
		
		foreach(Character c in this.mCharacters)
		{
			c.SpruceUpCharacter(spruceToType);
		}
		
		// Refresh possible Spruce options for currently selected building (repair)
		int selectedBuildingID = BuildingManager.Instance().GetSelectedBuilding();
		// Requires a scene object named BottomMenuGUI; the menu is rebuilt for the selected
		// building so its options match the new spruce level.
		BottomMenuGUI bottomMenu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
		bottomMenu.SetCurrentMenu(BuildingManager.Instance().GetBuildingByID(selectedBuildingID));
	}	

	public SpruceType GetCurrentSpruceType()
	{
		return this.mCurrentSpruceType;
	}
	
	public SpruceType GetPreviousSpruceType()
	{
		return this.mPreviousSpruceType;
	}
	
	/// <summary>
	/// Checks workers and priests only. The radius is passed squared so no square root is taken:
	/// radius 2 means sqrRadius 4, and an offset of (1,1) has sqrMagnitude 2 &lt; 4, which counts
	/// as near.
	/// </summary>
	public bool IsPositionNearAnyCharacter(Vector2 position,  float sqrRadius)
	{
		if (this.IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Worker, sqrRadius) ||
		    this.IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Priest, sqrRadius))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Searches only active characters in a running-generic state; a distance exactly equal to the
	/// radius does not count.
	/// </summary>
	public bool IsPositionNearSpecificCharacter(Vector2 position, CharacterType type, float sqrRadius)
	{
		foreach (Character c in this.activeCharacters)
		{
			if (c.GetCharacterType() == type && (c.State is Character.CharacterStateRunningGeneric))
			{
				Vector2 pos = c.CenterPosition;
				
				Vector2 diff = position - pos;
				if (diff.sqrMagnitude < sqrRadius)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Searches the whole pool, including characters in a delayed action, and returns the first
	/// match in list order rather than the nearest one.
	/// </summary>
	public Character GetSpecificCharacterNearPosition(Vector2 position, CharacterType type, float sqrRadius)
	{
		foreach (Character c in this.mCharacters)
		{
			if (c.GetCharacterType() == type)
			{
				if (c.State is Character.CharacterStateRunningGeneric || c.State is Character.CharacterDelayAction)
				{
					Vector2 pos = c.CenterPosition;
					
					Vector2 diff = position - pos;
					if (diff.sqrMagnitude < sqrRadius)
					{
						return c;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// For example, with the first set active the result is the CAMEL_CONSTRUCTION_SPEEDUP config
	/// value; no spruce, or any other value, gives 1.
	/// </summary>
	public float GetCharacterTypeSpeedup()
	{
		if (GetCurrentSpruceType() == SpruceType.SpruceType_None) return 1.0f;
		if (GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet) return this.mFirstSetSpeedup;
		if (GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet) return this.mSecondSetSpeedup;
		return 1.0f;
	}

	/// <summary>
	/// Members of the active set that are hidden or unavailable are not counted, even though they
	/// are still in the set.
	/// </summary>
	public int CountActive<T> () where T : Character
	{
		int type_count = 0;
		foreach (Character c in this.activeCharacters)
		{
			if (c is T)
			{
				if (c.State is Character.CharacterStateInvisible) continue;
				if (c.State is Character.CharacterStateUnavailable) continue;
				++type_count;
			}
		}
		return type_count;
	}

	/// <summary>
	/// Rebuilds the active set from the pool state at once; the buffered newActive/newInactive
	/// lists are left alone and still applied on the next Update.
	/// </summary>
	public static void UpdateActive ()
	{
		mCharacterManager.activeCharacters.Clear();
		foreach (Character c in mCharacterManager.mCharacters)
		{
			if (c.State is Character.CharacterStateInvisible) continue;
			if (c.State is Character.CharacterStateUnavailable) continue;
			mCharacterManager.activeCharacters.Add(c);
		}
	}
	
	/// <summary>
	/// Enables the first `variation` unavailable characters of type T in pool order. For example, a
	/// request for 3 when only 2 are unavailable enables 2 and logs "1 ... could not be
	/// instantiated!".
	/// </summary>
	public void AddCharacters<T> (int variation) where T : Character
	{
		if (variation < 0)
		{
			Debug.LogError("Removing characters is not supported");
			return;
		}
		foreach (Character c in this.mCharacters)
		{
			// Instantiated enough characters; exit.
			if (variation == 0)
			{
				return;
			}
			
			if (!(c is T))
			{
				continue;
			}

			if (!(c.State is Character.CharacterStateUnavailable))
			{
				continue;
			}

			c.Enable();

			--variation;
		}
		
		if (variation > 0)
		{
			Debug.LogError(variation + " " + typeof(T) + " could not be instantiated!");
		}
	}
	
	/// <summary>
	/// Buffered; takes effect at the start of the next Update.
	/// </summary>
	public static void AddActive(Character c)
	{
		mCharacterManager.newActive.Add(c);
	}

	public static void RemoveActive(Character c)
	{
		mCharacterManager.newInactive.Add(c);
	}

	/// <summary>
	/// Only the current spruce type is saved, as its enum name.
	/// </summary>
	public static void Serialize()
	{
		string data = string.Empty;
		data += Instance().mCurrentSpruceType.ToString();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSpruceUp = data;
	}
	
	public static void Deserialize()
	{
		string str = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSpruceUp;
		// Reads the text before the first ":::" (the whole string if there is none) and converts
		// it back to SpruceType.
		string[] dataVal = str.Split(new string[] {":::"}, System.StringSplitOptions.None);
		SpruceType spruceType1 = (SpruceType)TypeConverter.ConvertType(dataVal[0], typeof(SpruceType));
		// Applied through SpruceAllCharacters, so a saved first set is ignored if the second set
		// is already active, and the menu is refreshed.
		CharacterManager.Instance().SpruceAllCharacters(spruceType1);
	}
	
	public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
	{
		// Only Simple commands are handled; the action name is compared in lower case.
		ScenarioManager.ScenarioCommand.Simple sCommand = command as ScenarioManager.ScenarioCommand.Simple;
		if (sCommand == null)
		{
			return;
		}

		Character newcharacter;

		switch (sCommand.Action.ToLower()) 
		{
			// Dispatches from the main building to the first building_site with forceIdleChar set,
			// so the level timer is not started; the character is tracked and set talking.
			case "displayworker": 
					this.DispatchCharacter(CharacterType.CharacterType_Worker, new WorkerCharacter.CharacterAction_Build_Bank(), 1, BuildingManager.GetMainBuilding().GetUniqueID(), BuildingManager.Instance().GetBuildingsOfType("building_site", true)[0].GetUniqueID(), out newcharacter, true);
					this.mDispatchedCharacters.Add(newcharacter);
					newcharacter.CharacterTalking = true;
				break;
			case "displaypriest": 
				this.DispatchCharacter(CharacterType.CharacterType_Priest, new PriestCharacter.CharacterAction_Collect(), 1, BuildingManager.GetMainBuilding().GetUniqueID(), BuildingManager.Instance().GetBuildingsOfType("building_site", true)[0].GetUniqueID(), out newcharacter, true);
				this.mDispatchedCharacters.Add(newcharacter);
				newcharacter.CharacterTalking = true;
				break;				
			case "hidecharacter": 
					foreach(Character c in this.mDispatchedCharacters)
					{
						c.CharacterTalking = false;
						c.CancelAction();
					}
				break;
		}

		// "name:N" variants dispatch from the Nth building (counting from 1) in GetBuildings
		// order. For example, "displayworker:2" uses the second building as the source. The full
		// string with a colon matches no case of the first switch.
		if (sCommand.Action.ToLower().Contains(":"))
		{
			switch (sCommand.Action.ToLower().Split(':')[0]) 
			{
			case "displayworker": 
				int i = 1;
				foreach (Building item in BuildingManager.Instance().GetBuildings())
				{
					// int.Parse throws if the text after the colon is not a number.
					if (i == int.Parse(sCommand.Action.ToLower().Split(':')[1]))
					{
						this.DispatchCharacter(CharacterType.CharacterType_Worker, new WorkerCharacter.CharacterAction_Build_Bank(), 1, item.GetUniqueID(), BuildingManager.Instance().GetBuildingsOfType("building_site", true)[0].GetUniqueID(), out newcharacter, true);
						this.mDispatchedCharacters.Add(newcharacter);
						newcharacter.CharacterTalking = true;
					}
					i++;
				}
				break;
			case "displaypriest": 
				i = 1;
				foreach (Building item in BuildingManager.Instance().GetBuildings())
				{
					if (i == int.Parse(sCommand.Action.ToLower().Split(':')[1]))
					{
						this.DispatchCharacter(CharacterType.CharacterType_Priest, new PriestCharacter.CharacterAction_Collect(), 1, item.GetUniqueID(), BuildingManager.Instance().GetBuildingsOfType("building_site", true)[0].GetUniqueID(), out newcharacter, true);
						this.mDispatchedCharacters.Add(newcharacter);
						newcharacter.CharacterTalking = true;
					}
					i++;
				}
				break;
			}
		}
	}
}
