/*
 * Collects per-level balancing data. RecordAction counts player actions in an array indexed by
 * PlayerActions; the array is created lazily on first use and zeroed again by ResetStats.
 * DumpLevelData appends those counts, together with resource figures, as one comma-separated row
 * to Metrics/Metrics.txt in the working directory. TakeScreenShot saves Level-N_start.png or
 * Level-N_end.png. Both file outputs happen only when ConfigSwitcher.IsLevelBalancingLog is set,
 * while counting does not depend on it.
 */
using UnityEngine;

using System;
using System.IO;

public class MetricsGathering
{
	private static int[] CollectedData;
	
	public static bool IsInit = false;
	
	public enum PlayerActions
	{
        Build = 0,
        Destroy,
        Tree_Planting,
        Tree_Destroying,
        Tree_Harvesting,
        Quarry_Deal,
        Market_Port_Deal,
        Temple_Withdraw,
        Character_Training,
        Thief_Shaked,
        Thief_Dispatched,
        Collect,
        Character_Action,
        /// <summary>
        /// Not an action: its value equals the number of actions before it and sizes CollectedData,
        /// so new actions must go above it.
        /// </summary>
        ActionsCount
	};
	
	public static void TakeScreenShot(bool levelStart)
	{
		if (ConfigSwitcher.IsLevelBalancingLog)
		{
			if (!Directory.Exists(System.Environment.CurrentDirectory + "/Screenshot"))
			{
				Directory.CreateDirectory(System.Environment.CurrentDirectory + "/Screenshot");
			}
			
			// N is the level number held on the shared ParamsObject, giving for example
			// Level-4_start.png.
			string fileName = System.Environment.CurrentDirectory + "/Screenshot/Level-" + LoadLevelHelper.ParamObject.mLevelToLoad;
			if (levelStart)
			{
				fileName += "_start.png";
			}
			else
			{
				fileName += "_end.png";
			}
			
			Application.CaptureScreenshot(fileName);
		}
	}
	
	public static void RecordAction(PlayerActions action)
	{
		if (!IsInit)
		{
			Init();
		}
		
		CollectedData[(int)action]++;
	}
	
	public static void DumpLevelData()
	{
		if (ConfigSwitcher.IsLevelBalancingLog)
		{
			if (!IsInit)
			{
				Init();
			}

			if (!Directory.Exists(System.Environment.CurrentDirectory + "/Metrics"))
			{
				Directory.CreateDirectory(System.Environment.CurrentDirectory + "/Metrics");
			}
			
			// True when the file already exists. The header row is written only for a new file,
			// and the writer appends in either case.
			bool tNew = File.Exists(System.Environment.CurrentDirectory + "/Metrics/Metrics.txt");
			TextWriter tw = new StreamWriter(System.Environment.CurrentDirectory + "/Metrics/Metrics.txt", true);         
			
			if (!tNew)
			{
				tw.Write ("Level,");
				tw.Write ("Win Gold,");
				tw.Write ("Allowed Time,");                
				tw.Write ("Time Played,");
				tw.Write ("Gold,");
				tw.Write ("Stone,");
				tw.Write ("Worker,");
				tw.Write ("Priest,");
				tw.Write ("Joy,");
				tw.Write ("Actions Count,");
				tw.Write ("Constructions/Upgrades,");
				tw.Write ("Destroy,");
				tw.Write ("Tree Planting,");
				tw.Write ("Tree Destroying,");
				tw.Write ("Tree Harvesting,");
				tw.Write ("Quarry Deal,");
				tw.Write ("Market/Port Deal,");
				tw.Write ("Temple Withdraw,");
				tw.Write ("Character Training,");
				tw.Write ("Thief Shaked,");
				tw.Write ("Thief Dispatched,");
				tw.Write ("Collect");
				tw.WriteLine (string.Empty);
			}
			
			// Header and row are written as separate sequences in matching column order, so a
			// column added to one must go at the same place in the other. The Actions Count column
			// receives the Character_Action counter.
			tw.Write (LoadLevelHelper.ParamObject.mLevelToLoad + ",");
			// Writes True or False for whether GetProgress() is below 1.
			tw.Write ((ResourceManager.Instance().GetProgress() < 1f).ToString() + ",");
			tw.Write (ResourceManager.Instance().GetLevelTime().ToString() + ",");
			// The cast to int truncates the elapsed time to a whole number.
			tw.Write ((int)ResourceManager.Instance().GetElapsedTime() + ",");
			tw.Write (ResourceManager.Instance().GetGold() + ",");
			tw.Write (ResourceManager.Instance().GetStone() + ",");
			tw.Write (ResourceManager.Instance().GetBuilders() + ",");
			tw.Write (ResourceManager.Instance().GetPriests() + ",");
			tw.Write (ResourceManager.Instance().GetJoy() + ",");
			
			tw.Write (CollectedData[(int)PlayerActions.Character_Action] + ",");
			
			tw.Write (CollectedData[(int)PlayerActions.Build] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Destroy] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Tree_Planting] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Tree_Destroying] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Tree_Harvesting] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Quarry_Deal] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Market_Port_Deal] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Temple_Withdraw] + ",");
			
			tw.Write (CollectedData[(int)PlayerActions.Character_Training] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Thief_Shaked] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Thief_Dispatched] + ",");
			tw.Write (CollectedData[(int)PlayerActions.Collect] + ",");
			tw.WriteLine (string.Empty);
			
			tw.Close();
		}
	}
	
	public static void ResetStats()
	{
		Init();
	}
	                                                                    
	private static void Init()
	{
		// Replaces the array, so every earlier count is lost.
		CollectedData = new int[(int)PlayerActions.ActionsCount];
		for (int i = 0; i < (int)PlayerActions.ActionsCount; ++i)
		{
			CollectedData[i] = 0;
		}
		
		IsInit = true;
	}
}
