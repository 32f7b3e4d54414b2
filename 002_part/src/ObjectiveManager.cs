/*
 * Keeps a static list of level objectives and decides each frame whether the level is won, then
 * hands a win to the LevelEnder prefab. OnLevelWasLoaded empties the list and clears both flags,
 * Init arms the per-frame check and hooks scenario commands, and objectives join through
 * AddObjective. Update returns early until Init has run. When cheats are enabled, Update reads
 * debug keys before the win check, so a keyboard win in the same frame skips that frame's
 * objective updates. Other managers, such as ResourceManager, read LevelCompleted to freeze timers
 * and input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ObjectiveManager
{
	/// <summary>
	/// List order matters because UnlockNextObjective walks it front to back, and Objectives hands
	/// out this same list rather than a copy.
	/// </summary>
	private static IList<Objective> mObjectives = new List<Objective>();
	
	private static bool mInitialized = false; // this variable is there to be sure the object is initialized only once

	/// <summary>
	/// Once true at the end of Update, later calls return at the second guard until
	/// OnLevelWasLoaded clears it.
	/// </summary>
	public static bool LevelCompleted { get; private set; } // level completed

	/// <summary>
	/// Init must be called again after this, or Update stays inert for the new level.
	/// </summary>
	public static void OnLevelWasLoaded(int level)
	{
		mObjectives.Clear();
		LevelCompleted = false;
		mInitialized = false;
		ObjectiveEventManager.Instance().Init();
	}

	public static void Init()
	{
		mInitialized = true;
		ScenarioManager.RegisterCommand(new ScenarioManager.ScenarioCommandDelegate(OnScenarioCommand));
	}

	static public void OnScenarioCommand(ScenarioManager.ScenarioCommand scenarioCommand)
	{
		// Only simple commands carry an Action string; any other command kind is ignored.
		var command = scenarioCommand as ScenarioManager.ScenarioCommand.Simple;
		if (command == null)
		{
			return;
		}
		switch(command.Action)
		{
		case "hudinvisible":
			foreach (var objective in mObjectives)
			{
				objective.RemainingObjectiveTextMesh.renderer.enabled=false;
			}
			break;
		case "hudivisible":
			foreach (var objective in mObjectives)
			{
				objective.RemainingObjectiveTextMesh.renderer.enabled=true;
			}
			break;
		}
	}


	/// <summary>
	/// Ends the level at once, without checking objectives or scenario and without setting
	/// LevelCompleted; passing true skips the balancing metrics in FinishLevel.
	/// </summary>
	public static void CheatLevelComplete()
	{
		FinishLevel(true);
	}

	public static void AddObjective(Objective o)
	{
		// Init runs before the objective becomes visible to Update and to the HUD commands.
		o.Init();
		mObjectives.Add(o);
	}

	public static void RemoveObjective(Objective o)
	{
		mObjectives.Remove(o);
	}

	public static IEnumerable<Objective> Objectives { 
		get { return mObjectives; }
	}

	/// <summary>
	/// Unlocks and returns the objective right after the first completed one in list order, or
	/// null. Example: [A done, B, C] returns B; [A, B done, C] returns C; with nothing completed,
	/// or only the last one completed, nothing is unlocked.
	/// </summary>
	public static Objective UnlockNextObjective()
	{
		bool lockedFound = false;
		Objective unlocked = null;
		foreach (var unlockable in mObjectives)
		{
			if (lockedFound)
			{
				unlockable.UnLock();
				unlocked = unlockable;
				break;
			}
			if (unlockable.IsCompleted())
			{
				lockedFound = true;
			}
		}
		return unlocked;
	}

	/// <summary>
	/// An objective counts as soon as its completion has started, and an empty list gives true.
	/// </summary>
	public static bool AllObjectivesCompleted()
	{
		bool completed = true;
		foreach (Objective o in mObjectives)
		{
			completed &= o.ObjectiveCompletionStartedOrCompleted;
		}
		return completed;
	}

	public static void Update()
	{
		// Lets FinishLevel skip metrics when the win came from the Space cheat.
		bool levelCompletedCheat = false;
		
		// #1 We don't have objectives, no need to process update
		if (mObjectives.Count == 0)
		{
			return;
		}
		
		// #2 Objective update shouldn't be done during initialization and after success
		if (mInitialized == false || ObjectiveManager.LevelCompleted == true)
		{
			return;
		}
		
		if (ConfigSwitcher.IsCheatEnabled)
		{
			// P -> On/Off iPhone preview
			if (Input.GetKeyDown(KeyCode.P) && (false == ConfigSwitcher.IsLevelEditor))
			{
				GameObject goIPhoneMask = GameObject.Find("PC_Debug_IPhoneMask");
				if (goIPhoneMask != null)
				{
					GUITexture t = goIPhoneMask.GetComponent<GUITexture>();
					t.enabled = !t.enabled;
					ConfigSwitcher.simulate_iPhoneScreenSpace = t.enabled;
					BuildingManager.Instance().ForceIPhonePosition();
				}
			}
			
			// SPACE + CONTROL  => LEVEL WIN ! COMPLETED !!!! Balancing dev only !
			if (Input.GetKey(KeyCode.Space))
			{
				// Mac Os : no control key needed
				if (Input.GetKey(KeyCode.LeftControl) || 
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXEditor)
				{
					// #3 Player completed the level
					levelCompletedCheat = true;
					// Setting the flag here makes the objective loop below skip this frame; an
					// active scenario can still cancel the win further down.
					LevelCompleted = true;
					CharacterManager.Instance().OnLevelCompleted();
				}
			}
			
			// LEFT CONTROL + RIGHT CONTROL => lots of resources to build every possible building
			if (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl))
			{
				// Priests and builders are raised to exactly the main building's maximums by
				// adding the difference; food and stone get a flat 10000 before their cap.
				MainBuildingBuildingInfo info = BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo;
				
				Debug.Log ("Congrats You're rich!");
				
				// Give : Stone / Joy / Priests / Builders
				ResourceManager.Instance().ChangeStoneRessource(10000);
				ResourceManager.Instance().ChangeFoodRessource(10000);
				ResourceManager.Instance().ChangeTotalPriest(info.MaximumPriest - ResourceManager.Instance().GetPriests());
				ResourceManager.Instance().ChangeTrainedBuilder(info.MaximumWorker - ResourceManager.Instance().GetBuilders());
				ResourceManager.Instance().ChangeJoyRessource(50);
			}
			
			// 1/2/3/4/5 => give food / stone / builder / priest / joy, SHIFT + 1/2/3/4/5 => take them away
			if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
			{
				// Shift subtracts, otherwise adds; the else-if chain handles at most one of keys 1
				// to 5, 9, B and the arrows per frame.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					ResourceManager.Instance().ChangeFoodRessource(-500);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
				{
					ResourceManager.Instance().ChangeFoodRessource(500);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					ResourceManager.Instance().ChangeStoneRessource(-500);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
				{
					ResourceManager.Instance().ChangeStoneRessource(500);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					ResourceManager.Instance().ChangeTrainedBuilder(-1);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
				{
					ResourceManager.Instance().ChangeTrainedBuilder(1);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					ResourceManager.Instance().ChangeTotalPriest(-1);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
				{
					ResourceManager.Instance().ChangeTotalPriest(1);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					ResourceManager.Instance().ChangeJoyRessource(-10);
					
				}
				else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
				{
					ResourceManager.Instance().ChangeJoyRessource(10);
				}
			}
			// 9 => Scenario ON/OFF
			else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
			{
				// Disabling scenarios while one is on screen skips it at once.
				ConfigSwitcher.IsScenarioDisabled = ! ConfigSwitcher.IsScenarioDisabled;
				if (ConfigSwitcher.IsScenarioDisabled)
				{
					if (ScenarioManager.ScenarioDisplayed == true)
					{
						ScenarioManager.SkipScenario();
					}
				}
			}
			// 'b' button id for building bounding box
			else if (Input.GetKeyDown(KeyCode.B) ||  Input.GetKeyDown(KeyCode.B))
			{
				ConfigSwitcher.isDisplayBuildingColliderBox = !ConfigSwitcher.isDisplayBuildingColliderBox;
				if (ConfigSwitcher.isDisplayBuildingColliderBox)
				{
					BuildingManager.Instance().DisplayColliderBox();
				}
				else
				{
					BuildingManager.RemoveColliderBox();
				}
			}
			// speed/slow motion onoff
			else if (Input.GetKeyDown(KeyCode.UpArrow) && !ConfigSwitcher.IsLevelEditor)
			{
				// Steps by whole units at 1 or above and by tenths below: 0.5 goes to 0.6, 1 goes
				// to 2, 99 stays 99.
				if (Time.timeScale>=1f) // make them piecewise linear
				{
					Time.timeScale = Mathf.Clamp(Time.timeScale+1f, 1f, 99f);
				}
				else
				{
					Time.timeScale += 0.1f;
				}
				Debug.Log ("New Timescale : "+Time.timeScale);
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow) && !ConfigSwitcher.IsLevelEditor)
			{
				// 3 goes to 2, 2 goes to 1, 1 goes to 0.9, and small values clamp at 0, which
				// halts game time.
				if (Time.timeScale>=2f) // make them piecewise linear
				{
					Time.timeScale -= 1f;
				}
				else
				{
					Time.timeScale = Mathf.Clamp(Time.timeScale - 0.1f, 0.0f, 1.0f);
				}
				Debug.Log ("New Timescale : "+Time.timeScale);
			}
		}
		
		//level complete cheat via CTRL + SPACE done after debug update to avoid doing debug update and missing last frames anim
		if (LevelCompleted != true)
		{
			// #4 check if player completed the level: all objectives are success
			LevelCompleted = true;
			// Starts from true and lets any unfinished objective clear it; every objective still
			// gets its Update this frame.
			foreach(Objective o in mObjectives)
			{
				o.Update();
				if (o.IsCompleted() == false)
				{
					LevelCompleted = false;
				}
			}
		}

		// Stop the timer if all objectives completion have started
		// This will also defer the arrival of the sliding timebar
		bool completionStarted = true;
		// The timer stops as soon as every objective has begun completing, before LevelCompleted
		// is set.
		foreach (Objective o in mObjectives)
		{
			completionStarted &= o.ObjectiveCompletionStartedOrCompleted;
		}
		if (completionStarted)
		{
			ResourceManager.Instance().StopLevelTimer();
		}
		
		// #5 don't finish level with scenario activated
		if (LevelCompleted == true)
		{
			// An active scenario postpones the win; the check runs again on later frames.
			if (ScenarioManager.ScenarioActivated == true)
			{
				LevelCompleted = false;
			}
		}

		// #6 activate prefab 'LevelEnder'
		if ((ConfigSwitcher.IsLevelEditor == false) && LevelCompleted)
		{
			// In the level editor a win stays recorded in LevelCompleted but never ends the level.
			CharacterManager.Instance().OnLevelCompleted();
			FinishLevel(levelCompletedCheat);
		}
	}
	
	/// <summary>
	/// Clears building selection and the bottom menu before spawning LevelEnder; metrics and a
	/// screenshot are taken only for non-cheat wins with balancing logging on.
	/// </summary>
	private static void FinishLevel(bool levelCompletedCheat)
	{
		// De-select all buildings
		BuildingManager.Instance().UnSelectAllBuildings();
		
		// de-select current menu
		BottomMenuGUI menu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
		if (menu != null)
		{
			menu.SetCurrentMenu(null);
		}
		
		// Instantiate prefab
		UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/LevelEnder"));

		if ((false == levelCompletedCheat) && ConfigSwitcher.IsLevelBalancingLog)
		{
			MetricsGathering.DumpLevelData();
			MetricsGathering.TakeScreenShot(false);
		}
	}

}
