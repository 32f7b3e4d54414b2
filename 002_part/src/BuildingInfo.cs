/*
 * Holds per-building-type game data (costs, build and collection timings, layout offsets,
 * animation flags) and answers classification questions about a building from its BuildingTypeID.
 * A BuildingInfo is written out as its buildingType string and read back by looking that string up
 * through BuildingsInfoLoader. Most predicates compare the ID against fixed enum members.
 * IsSpecial and FinalSpecialBuildingUpgrade depend on the order of enum values, and the extractor
 * checks depend on enum names. Display and info texts are assembled from LocalizationManager keys.
 * Subclasses add data for specific buildings, and EggInfos and EggPresetByChapter hold egg
 * durations plus per-chapter growth tables chosen from ProgressManager's current chapter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class BuildingInfo
{
	/// <summary>
	/// Enum identity used by every predicate below; buildingType is the string form used for
	/// serialization and lookup.
	/// </summary>
	public BuildingTypeID buildingTypeID;
	public string buildingType;
	public string displayName;
	public int GoldCost;
	public int StoneCost;
	public int WorkersCost;
	public int PriestCost;
	public float TimeToBuildInSeconds;
	
	
		
	public float SelectionScaleMin;
	public float SelectionScaleMax;
	public float SelectionOffsetX;
	public float SelectionOffsetY;
	public float TimeToCollectInSeconds;
	public float TimeBetweenCollectionInSeconds;
	public int CollectedGold;
	
	
	public float ProgressbarOffsetX;
	public float ProgressbarOffsetY;
	public float IconOffsetX;
	public float IconOffsetY;

	public string IconName;
	
	public string Description;
	
	public int JoyPerHouse;
	public int CollectedStone;
	
	public bool NeedFirstSet;
	public bool NeedSecondSet;
	
	public float ColliderOffsetX;
	public float ColliderOffsetY;
	public float ColliderScaleX;
	public float ColliderScaleY;
	
	/// <summary>
	/// Starts as an empty list on each instance.
	/// </summary>
	public List<string> InstanceFields = new List<string>();
	
	public bool AnimRandom;
	public bool AnimLoop;
	public bool AnimFront;
	public bool AnimBack;
	public float AnimRandomMinDelay;
	public float AnimRandomMaxDelay;
	public int AnimRandomLoopRepetition;

	/// <summary>
	/// Only the type string is written, so instance-specific values are not part of the serialized
	/// form; Deserialize restores the record by that string.
	/// </summary>
	public string Serialize()
	{
		return buildingType;
	}

	/// <summary>
	/// Inverse of Serialize: the string is passed to BuildingsInfoLoader.GetBuildingInfo, so the
	/// result is whatever record the loader holds for that type, typed as object.
	/// </summary>
	public static object Deserialize(string s)
	{
		return BuildingsInfoLoader.GetBuildingInfo(s);
	}

	/// <summary>
	/// Strips a case-insensitive "zz" prefix and then every digit from the rest, e.g. "zzHouse12"
	/// becomes "House" and "ZZTower3b" becomes "Towerb"; names without the prefix come back
	/// unchanged, digits included.
	/// </summary>
	public string GenericBuildingType
	{
		get
		{
			// A null buildingType throws here, because StartsWith is called on it.
			if (buildingType.StartsWith("zz", StringComparison.OrdinalIgnoreCase))
			{
				string res = Regex.Replace(buildingType.Substring(2), @"\d", string.Empty);
				return res;
			}
			else
			{
				return buildingType;
			}
		}
	}

	/// <summary>
	/// Range check over enum values: relies on every special building state being declared from
	/// special_buildings01_state1 up to just before special_building_max.
	/// </summary>
	public bool IsSpecial
	{
		get
		{
			return this.buildingTypeID >= BuildingTypeID.special_buildings01_state1 && this.buildingTypeID < BuildingTypeID.special_building_max;
		}
	}

	/// <summary>
	/// True only for the last state of each special building; two of the ten end at state5 instead
	/// of state4, so a new special building needs its own final state added here.
	/// </summary>
	public bool IsSpecialFinished
	{
		get
		{
			switch (this.buildingTypeID)
			{
				case BuildingTypeID.special_buildings01_state4:
				case BuildingTypeID.special_buildings02_state4:
				case BuildingTypeID.special_buildings03_state4:
				case BuildingTypeID.special_buildings04_state4:
				case BuildingTypeID.special_buildings05_state4:
				case BuildingTypeID.special_buildings06_state4:
				case BuildingTypeID.special_buildings07_state4:
				case BuildingTypeID.special_buildings08_state5:
				case BuildingTypeID.special_buildings09_state4:
				case BuildingTypeID.special_buildings10_state5:
					return true;
				
				default:
					return false;
			}
		}
	}

	/// <summary>
	/// State2 of each of the fifteen stone extractors counts as empty; state1 and other states
	/// return false.
	/// </summary>
	public bool IsStoneExtractorEmpty
	{
		get
		{
			switch (this.buildingTypeID)
			{
			case BuildingTypeID.stone_extractor01_state2:
			case BuildingTypeID.stone_extractor02_state2:
			case BuildingTypeID.stone_extractor03_state2:
			case BuildingTypeID.stone_extractor04_state2:
			case BuildingTypeID.stone_extractor05_state2:
			case BuildingTypeID.stone_extractor06_state2:
			case BuildingTypeID.stone_extractor07_state2:
			case BuildingTypeID.stone_extractor08_state2:
			case BuildingTypeID.stone_extractor09_state2:
			case BuildingTypeID.stone_extractor10_state2:
			case BuildingTypeID.stone_extractor11_state2:
			case BuildingTypeID.stone_extractor12_state2:
			case BuildingTypeID.stone_extractor13_state2:
			case BuildingTypeID.stone_extractor14_state2:
			case BuildingTypeID.stone_extractor15_state2:
				return true;
			default:
				return false;
			}
		}
	}

	/// <summary>
	/// Same pattern as the stone check: state2 of gold extractors 01 to 15 counts as empty.
	/// </summary>
	public bool IsGoldExtractorEmpty
	{
		get
		{
			switch (this.buildingTypeID)
			{
			case BuildingTypeID.gold_extractor01_state2:
			case BuildingTypeID.gold_extractor02_state2:
			case BuildingTypeID.gold_extractor03_state2:
			case BuildingTypeID.gold_extractor04_state2:
			case BuildingTypeID.gold_extractor05_state2:
			case BuildingTypeID.gold_extractor06_state2:
			case BuildingTypeID.gold_extractor07_state2:
			case BuildingTypeID.gold_extractor08_state2:
			case BuildingTypeID.gold_extractor09_state2:
			case BuildingTypeID.gold_extractor10_state2:
			case BuildingTypeID.gold_extractor11_state2:
			case BuildingTypeID.gold_extractor12_state2:
			case BuildingTypeID.gold_extractor13_state2:
			case BuildingTypeID.gold_extractor14_state2:
			case BuildingTypeID.gold_extractor15_state2:
				return true;
			default:
				return false;
			}
		}
	}

	public bool IsEgg
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.FoodEgg || this.buildingTypeID == BuildingTypeID.StoneEgg
				|| this.buildingTypeID == BuildingTypeID.FastEgg || this.buildingTypeID == BuildingTypeID.SlowEgg;
		}
	}

	/// <summary>
	/// Covers only the six finished embellishments; the build site is tested separately by
	/// IsEmbellishSite.
	/// </summary>
	public bool IsEmbellish
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Embelish01 || this.buildingTypeID == BuildingTypeID.Embelish02 || 
				   this.buildingTypeID == BuildingTypeID.Embelish03 || this.buildingTypeID == BuildingTypeID.Embelish04 ||
				   this.buildingTypeID == BuildingTypeID.Embelish05 || this.buildingTypeID == BuildingTypeID.Embelish06; 
		}
	}

	public bool IsEmbellishSite
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Embelish_Site;
		}
	}

	/// <summary>
	/// Covers the three covered treasure kinds; their uncovered counterparts are matched by
	/// isTreasureUncovered, and Treasure_Hidden is also matched by isHiddenTreasure.
	/// </summary>
	public bool isTreasure
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Treasure || 
				this.buildingTypeID == BuildingTypeID.Treasure_Water_Close ||
				this.buildingTypeID == BuildingTypeID.Treasure_Hidden;
		}
	}

	public bool isHiddenTreasure
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Treasure_Hidden; 
		}
	}

	public bool isTreasureUncovered
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Treasure_Uncovered || 
				   this.buildingTypeID == BuildingTypeID.Treasure_Hidden_Uncovered || 
				   this.buildingTypeID == BuildingTypeID.Treasure_Water_Open; 
		}
	}

	public bool isBeartrap
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Beartrap; 
		}
	}

	/// <summary>
	/// Matches only the two states of stone extractor 01, so other stone extractors are not rock
	/// slides even though isStoneExtractor is true for them.
	/// </summary>
	public bool isRockSlide
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.stone_extractor01_state1
				 || this.buildingTypeID == BuildingTypeID.stone_extractor01_state2;
		}
	}

	/// <summary>
	/// Matches by substring of the enum name, so any ID whose name contains "stone_extractor", in
	/// any state, returns true; renaming enum members changes the result.
	/// </summary>
	public bool isStoneExtractor
	{
		get
		{
			return this.buildingTypeID.ToString().Contains("stone_extractor");
		}
	}

	/// <summary>
	/// Name-based like isStoneExtractor: every ID whose enum name contains "gold_extractor"
	/// matches.
	/// </summary>
	public bool isGoldExtractor
	{
		get
		{
			return this.buildingTypeID.ToString().Contains("gold_extractor");
		}
	}

	public bool IsNomad
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Nomad_Obstacle;
		}
	}

	public bool IsCrocodile
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Crocodile_Obstacle;
		}
	}

	public bool IsBridge
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Bridge_Obstacle;
		}
	}

	public bool IsRepairedBridge
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Bridge_Repaired;
		}
	}

	public bool IsBeartrapUncovered
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Beartrap_Uncovered;
		}
	}

	/// <summary>
	/// Lists all four states of houses 01 to 04; IsHouse decides whether InfoText shows the house
	/// tax line.
	/// </summary>
	public bool IsHouse
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.House01_State1
				|| this.buildingTypeID == BuildingTypeID.House01_State2
				|| this.buildingTypeID == BuildingTypeID.House01_State3
				|| this.buildingTypeID == BuildingTypeID.House01_State4
				|| this.buildingTypeID == BuildingTypeID.House02_State1
				|| this.buildingTypeID == BuildingTypeID.House02_State2
				|| this.buildingTypeID == BuildingTypeID.House02_State3
				|| this.buildingTypeID == BuildingTypeID.House02_State4
				|| this.buildingTypeID == BuildingTypeID.House03_State1
				|| this.buildingTypeID == BuildingTypeID.House03_State2
				|| this.buildingTypeID == BuildingTypeID.House03_State3
				|| this.buildingTypeID == BuildingTypeID.House03_State4
				|| this.buildingTypeID == BuildingTypeID.House04_State1
				|| this.buildingTypeID == BuildingTypeID.House04_State2
				|| this.buildingTypeID == BuildingTypeID.House04_State3
				|| this.buildingTypeID == BuildingTypeID.House04_State4;
		}
	}
	
	/// <summary>
	/// Returns false for every building type.
	/// </summary>
	public bool IsPortSpecial
	{
		get
		{
			return false;
		}
	}

	public bool IsPort
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Port;
		}
	}
	
	public bool IsDealer
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Dealer_Obstacle;
		}
	}
	
	/// <summary>
	/// Union of the five obstacle predicates; Beartrap, treasures and extractors are not included.
	/// </summary>
	public bool IsObstacle
	{
		get
		{
			return (this.IsNomad || this.IsRockObstacle || this.IsCrocodile || this.IsBridge || this.IsDealer);
		}
	}

	public bool IsRockObstacle
	{
		get
		{
			return this.buildingTypeID == BuildingTypeID.Rock_Obstacle;
		}
	}

	public bool IsThiefHideout
	{
		get
		{
			return (this.buildingTypeID == BuildingTypeID.Thief_Hideout_Monolith ||
				    this.buildingTypeID == BuildingTypeID.Thief_Hideout_Urn ||
				    this.buildingTypeID == BuildingTypeID.Thief_Hideout_Underwater);
		}
	}

	/// <summary>
	/// Combines several single-ID checks with the name-based extractor checks and isTreasure, so
	/// every gold or stone extractor state and all three covered treasure kinds qualify.
	/// </summary>
	public bool IsAffectedByMagnifyingGlass
	{
		get
		{
			return (this.buildingTypeID == BuildingTypeID.Dealer_Obstacle ||
				this.buildingTypeID == BuildingTypeID.Nomad_Obstacle ||
				this.buildingTypeID == BuildingTypeID.Bridge_Obstacle ||
				this.buildingTypeID == BuildingTypeID.Bridge_Obstacle ||
					this.isGoldExtractor ||
					this.isStoneExtractor ||
					this.isTreasure);
		}
	}

	/// <summary>
	/// Walks upward through consecutive BuildingTypeID values from this one while the looked-up
	/// info has a positive WorkersCost, and returns the last info visited before the first ID whose
	/// WorkersCost is zero or less. If this building's own WorkersCost is not positive, the loop
	/// never runs and this building's own record is returned. The walk relies on a building's
	/// upgrade states being declared next to each other in the enum.
	/// </summary>
	public BuildingInfo FinalSpecialBuildingUpgrade
	{
		get 
		{
			BuildingTypeID nextId = this.buildingTypeID;
			BuildingInfo nextBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(nextId);
			BuildingInfo bi = nextBuildingInfo;
			
			while (nextBuildingInfo.WorkersCost > 0)
			{
				// In the first pass nextBuildingInfo and bi are the same record, so the comparison
				// is false; later passes compare each state with the one before it.
				if (nextBuildingInfo.GoldCost < bi.GoldCost
					|| nextBuildingInfo.StoneCost < bi.StoneCost)
				{
					// Only logs a warning when a state costs less gold or stone than the state
					// before it; the walk carries on regardless.
					Debug.LogWarning(nextBuildingInfo.DisplayName + "(" + nextBuildingInfo.GoldCost + "g," + nextBuildingInfo.StoneCost + "s)"
						+ " requires less than " + bi.DisplayName + "(" + bi.GoldCost + "g," + bi.StoneCost + "s), this will probably bug progress bars!");
				}

				// Enum arithmetic: steps to the next declared ID, e.g. from state2 to state3 of
				// the same building if they are adjacent.
				nextId += 1;
				bi = nextBuildingInfo;
				nextBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(nextId);
			}
			
			return bi;
		}
	}

	/// <summary>
	/// Localizes displayName, then appends the localized upgrade level for houses: State2 adds
	/// UPGRADE_1, State3 UPGRADE_2, State4 UPGRADE_3, and State1 gets no suffix. For example,
	/// House03_State3 yields the localized name, a space, then the UPGRADE_2 text.
	/// </summary>
	public string DisplayName
	{
		get 
		{
			string res = LocalizationManager.GetLocalizedText(this.displayName).str;

			if (this.buildingTypeID == BuildingTypeID.House01_State2 ||
				this.buildingTypeID == BuildingTypeID.House02_State2 ||
				this.buildingTypeID == BuildingTypeID.House03_State2 ||
				this.buildingTypeID == BuildingTypeID.House04_State2)
			{
				res += " " + LocalizationManager.GetLocalizedText("UPGRADE_1").str;
			}
			else if (this.buildingTypeID == BuildingTypeID.House01_State3 ||
					 this.buildingTypeID == BuildingTypeID.House02_State3 ||
					 this.buildingTypeID == BuildingTypeID.House03_State3 ||
					 this.buildingTypeID == BuildingTypeID.House04_State3 )
			{
				res += " " + LocalizationManager.GetLocalizedText("UPGRADE_2").str;
			}
			else if (this.buildingTypeID == BuildingTypeID.House01_State4 ||
					 this.buildingTypeID == BuildingTypeID.House02_State4 ||
					 this.buildingTypeID == BuildingTypeID.House03_State4 ||
					 this.buildingTypeID == BuildingTypeID.House04_State4   )
			{
				res += " " + LocalizationManager.GetLocalizedText("UPGRADE_3").str;
			}

			return res;
		}
	}

	/// <summary>
	/// Chooses one localized line by building kind: houses replace "%%" with CollectedGold, Market
	/// and Port show NEXT_OFFER as is, the six embellishments replace "%%" with JoyPerHouse, and
	/// everything else gets an empty string.
	/// </summary>
	public string InfoText
	{
		get
		{
			// Houses are tested first, so the house tax line wins for any ID that IsHouse matches.
			if (IsHouse)
			{
				string res = LocalizationManager.GetLocalizedText("HOUSE_TAX").str;
				return res.Replace("%%", this.CollectedGold.ToString());
			}
			else if ( this.buildingTypeID == BuildingTypeID.Market || 
					  this.buildingTypeID == BuildingTypeID.Port  )		
			{
				string res = LocalizationManager.GetLocalizedText("NEXT_OFFER").str;
				return res;
			}
			else if (this.buildingTypeID == BuildingTypeID.Embelish01 ||
					 this.buildingTypeID == BuildingTypeID.Embelish02 ||
					 this.buildingTypeID == BuildingTypeID.Embelish03 ||
					 this.buildingTypeID == BuildingTypeID.Embelish04 ||
					 this.buildingTypeID == BuildingTypeID.Embelish05 ||
					 this.buildingTypeID == BuildingTypeID.Embelish06 )		
			{
				string res = LocalizationManager.GetLocalizedText("EMBELLISH_JOY").str;
				return res.Replace("%%", this.JoyPerHouse.ToString());
			}
			else
			{
				return string.Empty;
			}
		}
	}
}

/// <summary>
/// Egg timing and growth settings; the duration getters map an EggType to one of three speed tiers.
/// </summary>
public class EggInfos
{
	public float FastEggValueVariation;
	public float SlowEggValueVariation;
		
	public float SlowStartDurationInSec;
	public float SlowGrowthDurationInSec;
	public float SlowMatureDurationInSec;
	public float SlowRottenDuration;
	
	public float MediumStartDurationInSec;
	public float MediumGrowthDurationInSec;
	public float MediumMatureDurationInSec;
	public float MediumRottenDuration;
	
	public float FastStartDurationInSec;
	public float FastGrowthDurationInSec;
	public float FastMatureDurationInSec;
	public float FastRottenDuration;

	public int FoodGrowthLevelCount;
	public int StoneGrowthLevelCount;
	public int FastGrowthLevelCount;
	public int SlowGrowthLevelCount;

	/// <summary>
	/// Four presets with Chapter values 1 to 4; they are indexed 0 to 3 by
	/// EggPresetOfCurrentChapter.
	/// </summary>
	public EggPresetByChapter[] EggPresetByChapter = new EggPresetByChapter[] 
	{ new EggPresetByChapter( 1 ), new EggPresetByChapter( 2 ), new EggPresetByChapter( 3 ), new EggPresetByChapter( 4 ) };

	/// <summary>
	/// Maps the 1-based current chapter to a preset index: chapters 1 to 4 use presets 0 to 3, and
	/// chapter 5 reuses preset 3. Any chapter outside 1 to 5 gives a key missing from the
	/// dictionary, and the indexer throws KeyNotFoundException.
	/// </summary>
	public EggPresetByChapter EggPresetOfCurrentChapter
	{
		get
		{
			// Chapter to preset relation dictionnary :
			Dictionary<int, int> DictionnaryChapterPreset 
				= new Dictionary<int,int> { { 0, 0 }, { 1, 1}, { 2, 2 }, { 3, 3 }, { 4, 3 } };

			// Example: chapter 5 gives key 4, which maps to preset index 3, the preset with
			// Chapter 4.
			int currentChapter = ProgressManager.GetCurrentChapter() - 1; // 0 based for dictionnary indexing
			int presetChapter = DictionnaryChapterPreset[currentChapter];
			
			return this.EggPresetByChapter[presetChapter];
		}
	}

	/// <summary>
	/// Food and stone eggs share the Medium durations, the unknown fast and slow eggs use their own
	/// tiers, and any other EggType gets 0 seconds; the three getters below follow the same
	/// mapping.
	/// </summary>
	public float GetStartUpDuration ( EggType Type )
	{
		switch ( Type )
		{
			case EggType.FoodEgg:
			case EggType.StoneEgg:
				return this.MediumStartDurationInSec; 
			case EggType.FastUnknownEgg:
				return this.FastStartDurationInSec; 
			case EggType.SlowUnknownEgg:
				return this.SlowStartDurationInSec; 
			default:
				return 0f;
		}
	}

	public float GetGrowthDuration( EggType Type )
	{
		switch ( Type )
		{
			case EggType.FoodEgg:
			case EggType.StoneEgg:
				return this.MediumGrowthDurationInSec; 
			case EggType.FastUnknownEgg:
				return this.FastGrowthDurationInSec; 
			case EggType.SlowUnknownEgg:
				return this.SlowGrowthDurationInSec; 
			default:
				return 0f;
		}
	}

	public float GetMatureDuration(EggType Type)
	{
		switch (Type)
		{
			case EggType.FoodEgg:
			case EggType.StoneEgg:
				return this.MediumMatureDurationInSec;
			case EggType.FastUnknownEgg:
				return this.FastMatureDurationInSec;
			case EggType.SlowUnknownEgg:
				return this.SlowMatureDurationInSec;
			default:
				return 0f;
		}
	}

	public float GetRottenDuration( EggType Type )
	{
		switch ( Type )
		{
			case EggType.FoodEgg:
			case EggType.StoneEgg:
				return this.MediumRottenDuration; 
			case EggType.FastUnknownEgg:
				return this.FastRottenDuration; 
			case EggType.SlowUnknownEgg:
				return this.SlowRottenDuration; 
			default:
				return 0f;
		}
	}

}

/// <summary>
/// Growth tables for one chapter, one entry per egg level, with EGG_LEVEL entries in each array.
/// </summary>
public class EggPresetByChapter
{
	/// <summary>
	/// Static readonly, so it is set before any instance field initializer uses it to size the
	/// arrays.
	/// </summary>
	public static readonly int EGG_LEVEL = 10; 

	public int Chapter;
	
	public int[] FoodGrowth = new int[EGG_LEVEL];
	public int[] StoneGrowth = new int[EGG_LEVEL];

	public int[] FastFoodGrowth = new int[EGG_LEVEL];
	public int[] FastStoneGrowth = new int[EGG_LEVEL];
	
	public int[] SlowFoodGrowth = new int[EGG_LEVEL];
	public int[] SlowStoneGrowth = new int[EGG_LEVEL];
	
	public bool[] SlowFirstMountAvailable = new bool[EGG_LEVEL];
	public bool[] SlowSecondMountAvailable = new bool[EGG_LEVEL];

	/// <summary>
	/// Only the chapter number is set from the argument; every growth value starts at 0 and every
	/// mount flag at false.
	/// </summary>
	public EggPresetByChapter(int Chapter)
	{
		this.Chapter = Chapter;
		// initialize arrays
		for (int growthLevel = 0; growthLevel < EGG_LEVEL; growthLevel++)
		{
            FoodGrowth[growthLevel] = 0;
			StoneGrowth[growthLevel] = 0;

			FastFoodGrowth[growthLevel] = 0;
			FastStoneGrowth[growthLevel] = 0;

            SlowFoodGrowth[growthLevel] = 0;
			SlowStoneGrowth[growthLevel] = 0;

            SlowFirstMountAvailable[growthLevel] = false;
            SlowSecondMountAvailable[growthLevel] = false;
		}
	}

}

/// <summary>
/// Extends BuildingInfo, so it still answers all base predicates; adds hiring limits, hiring times
/// and costs, and the costs and times for the first and second sets.
/// </summary>
public class MainBuildingBuildingInfo : BuildingInfo
{
	public int MaximumPriest;
	public int MaximumWorker;

	public float HirePriestTimeInSecond;
	public float HireWorkerTimeInSecond;

	public int HirePriestCost;
	public int HireWorkerCost;

	public int FirstSetCost;
	public int SecondSetCost;

	public float TimeToSpruceToFirstSet;
	public float TimeToSpruceToSecondSet;
}

/// <summary>
/// Adds three trade options, each with time, gold cost, stone and required workers, repeated for
/// the base level, the first set and the second set.
/// </summary>
public class QuarryBuildingInfo : BuildingInfo
{
	public float Trade_1_TimeInSecond;
	public int Trade_1_GoldCost;
	public int Trade_1_Stone;
	public int Trade_1_Required_Worker;

	public float Trade_2_TimeInSecond;
	public int Trade_2_GoldCost;
	public int Trade_2_Stone;
	public int Trade_2_Required_Worker;

	public float Trade_3_TimeInSecond;
	public int Trade_3_GoldCost;
	public int Trade_3_Stone;
	public int Trade_3_Required_Worker;

	public float Trade_1_FirstSet_TimeInSecond;
	public int Trade_1_FirstSet_GoldCost;
	public int Trade_1_FirstSet_Stone;
	public int Trade_1_FirstSet_Required_Worker;

	public float Trade_2_FirstSet_TimeInSecond;
	public int Trade_2_FirstSet_GoldCost;
	public int Trade_2_FirstSet_Stone;
	public int Trade_2_FirstSet_Required_Worker;

	public float Trade_3_FirstSet_TimeInSecond;
	public int Trade_3_FirstSet_GoldCost;
	public int Trade_3_FirstSet_Stone;
	public int Trade_3_FirstSet_Required_Worker;

	public float Trade_1_SecondSet_TimeInSecond;
	public int Trade_1_SecondSet_GoldCost;
	public int Trade_1_SecondSet_Stone;
	public int Trade_1_SecondSet_Required_Worker;

	public float Trade_2_SecondSet_TimeInSecond;
	public int Trade_2_SecondSet_GoldCost;
	public int Trade_2_SecondSet_Stone;
	public int Trade_2_SecondSet_Required_Worker;

	public float Trade_3_SecondSet_TimeInSecond;
	public int Trade_3_SecondSet_GoldCost;
	public int Trade_3_SecondSet_Stone;
	public int Trade_3_SecondSet_Required_Worker;
}

/// <summary>
/// Adds timing, a stone cap and three levels of bad, best and max trade values, plus DealsOrder,
/// the order of the three deal indices.
/// </summary>
public class MarketBuildingInfo : BuildingInfo
{
	public float TimeBeforeDeal;
	public int StoneCap;

	public float TradeBadStonePercentage1;
	public float TradeBadStonePercentage2;
	public float TradeBadStonePercentage3;

	public float TradeBadGoldMultiplier1;
	public float TradeBadGoldMultiplier2;
	public float TradeBadGoldMultiplier3;

	public float TradeBestStonePercentage1;
	public float TradeBestStonePercentage2;
	public float TradeBestStonePercentage3;

	public float TradeBestGoldMultiplier1;
	public float TradeBestGoldMultiplier2;
	public float TradeBestGoldMultiplier3;

	public float TradeMaxStonePercentage1;
	public float TradeMaxStonePercentage2;
	public float TradeMaxStonePercentage3;

	public float TradeMaxGoldMultiplier1;
	public float TradeMaxGoldMultiplier2;
	public float TradeMaxGoldMultiplier3;

	public int Trade_1_StoneCost;
	public int Trade_1_Gold;

	public int Trade_2_StoneCost;
	public int Trade_2_Gold;

	public int Trade_3_StoneCost;
	public int Trade_3_Gold;

	public int[] DealsOrder;

	/// <summary>
	/// Every new MarketBuildingInfo starts with a randomly ordered DealsOrder.
	/// </summary>
	public MarketBuildingInfo()
	{
		ShuffleDeals();
	}

	/// <summary>
	/// Resets DealsOrder to 0,1,2, then repeats passes over adjacent pairs below the unsorted
	/// bound, swapping each pair on a coin flip. The bound becomes one past the last swap position,
	/// and the loop stops after a pass with no swap. Example: in the first pass a swap at 0 gives
	/// 1,0,2 and a skip at 1 sets the bound to 1; in the second pass a skip at 0 sets the bound to
	/// 0 and the order stays 1,0,2.
	/// </summary>
	public void ShuffleDeals()
	{
		this.DealsOrder = new int[] { 0, 1, 2 };

		int unsorted = 2;
		while (unsorted > 0)
		{
			int newUnsorted = 0;
			for (int iFirst = 0; iFirst < unsorted; ++iFirst)
			{
				// Range(0,2) on ints excludes the upper bound, so each flip is 0 or 1 and half of
				// the pairs are left in place.
				if ( UnityEngine.Random.Range(0,2) == 0 )
				{
					continue;
				}
				int tmp = this.DealsOrder[iFirst + 1];
				this.DealsOrder[iFirst + 1] = this.DealsOrder[iFirst];
				this.DealsOrder[iFirst] = tmp;
				// Records the furthest swap so the next pass stops just below it; a pass with no
				// swap leaves 0 and ends the loop.
				newUnsorted = iFirst + 1;
			}
			unsorted = newUnsorted;
		}
	}
}

/// <summary>
/// Adds two gold limits: the most gold kept and the most gold per collection.
/// </summary>
public class BankBuildingInfo : BuildingInfo
{
	public int MaximumGoldKept;
    public int MaximumGoldPerCollect;
}

/// <summary>
/// Adds steal and recovery timings; ThiefSkin lists the visual variants, with None as the last
/// member.
/// </summary>
public class ThiefBuildingInfo : BuildingInfo
{
	public float TimeToStealInSeconds;
	public float TimeToGetBackMoneyInSeconds;

    public enum ThiefSkin
    {
        Normal,
        Tree,
        Camel,
        Croco,
        None
    }

}

/// <summary>
/// Adds the activation cost in gold and the activation, exchange and offer-interval timings.
/// </summary>
public class PortBuildingInfo : BuildingInfo
{
	public int ActivationCostInGold;
	public float TimeToActivateInSeconds;
	public float TimeToExchangeInSeconds;
	public float TimeBetweenOffersInSeconds;
}

/// <summary>
/// Adds how long an embellishment stays fully functional and malfunctioning, plus its two repair
/// values, stored under the field names shown.
/// </summary>
public class CivilizationEmbellishInfo : BuildingInfo
{
	public float FullyFunctionnalDurationInSecond;
	public float MalfunctionnalDurationInSecond;
	
	public float MalfunctionnalFullRepairCostInSecond;
	public float BrokenFullRepairCostInSecond;
}
