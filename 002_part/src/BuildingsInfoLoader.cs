/*
 * Builds two static lookup tables of building settings, plus one shared egg settings object, from
 * a sectioned config. The config comes from a local text file, the Configs/Buildings asset, or the
 * text of a finished WWW download. Awake calls LoadBuildings, which reads one of these sources and
 * hands the node list to ParseConfig. ParseConfig fills the name-keyed dictionary and the egg
 * settings, then rebuilds the ID-keyed dictionary from it. Each load path ends by sending
 * "BuildingsInfoLoaderCompleted" through Unity's SendMessage, so other components on the same
 * GameObject learn that the static getters are ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This class provides access to the BuildingsInfo static container that stores all the building's informations
/// These informations are loaded from the Configs/Buildings config asset.
/// </summary>
public class BuildingsInfoLoader : MonoBehaviour, IDisposable
{
    // the dictionnary storing all buildings info
    // key   : the building name 
    // value : the related building info
    private static Dictionary<string, BuildingInfo> BuildingsInfo = new Dictionary<string, BuildingInfo>();
    /// <summary>
    /// Secondary index over the same BuildingInfo objects, keyed by BuildingTypeID. It is only
    /// filled by UpdateCaches from BuildingsInfo, so it mirrors that dictionary after each parse.
    /// It is emptied only by ClearCaches.
    /// </summary>
    private static Dictionary<BuildingTypeID, BuildingInfo> BuildingsInfoByID = new Dictionary<BuildingTypeID, BuildingInfo>();

    // the eggs info
    private static EggInfos mEggInfos = new EggInfos();
    /// <summary>
    /// Returns the one static instance. ParseConfig writes into this object in place, so a
    /// reference taken before a reload sees the reloaded values.
    /// </summary>
    public static EggInfos EggInfos { get { return mEggInfos; } }

    /// <summary>
    /// Download handle that the getConfig coroutine waits on and reads text from. Dispose(true)
    /// releases it and sets it back to null.
    /// </summary>
    private WWW www;

    public readonly string DEV_LOADING_PATH = "http://dev.studio.example/pyramid/";

    /// <summary>
    /// Looks a building up by the BUILDINGTYPE string it was stored under, not by DISPLAYNAME.
    /// </summary>
    public static BuildingInfo GetBuildingInfo(string buildingName)
    {
        try
        {
            // The indexer throws for an unknown key, and also for a null key. The bare catch turns
            // either case into a warning and a null result, so callers must check for null.
            return BuildingsInfo[buildingName];
        }
        catch
        {
            Debug.LogWarning("Unknown Building");
            return null;
        }
    }

    /// <summary>
    /// Looks a building up in the ID-keyed table. That table is empty until a parse has run
    /// UpdateCaches.
    /// </summary>
    public static BuildingInfo GetBuildingInfo(BuildingTypeID buildingtype)
    {
        BuildingInfo info;
        // On a miss, TryGetValue leaves info at its default of null, so the method logs a warning
        // and still returns null.
        if (!BuildingsInfoByID.TryGetValue(buildingtype, out info))
        {
            Debug.LogWarning("Unknown Building : " + buildingtype.ToString());
        }
        return info;
    }

    /// <summary>
    /// Create and return a new List containing the name of all type of building 
    /// </summary>
    public static List<string> GetListOfTypeNames()
    {
        // A fresh list is built on every call, so callers may change it without touching the
        // stored data.
        List<string> nameList = new List<string>();

        // The names come out in the dictionary's enumeration order, and each one is a BUILDINGTYPE
        // string.
        foreach (KeyValuePair<string, BuildingInfo> pair in BuildingsInfo)
        {
            BuildingTypeID id = pair.Value.buildingTypeID; 
            // Skips the four egg types and Bridge_Repaired, so these names are left out of the
            // list even though they stay loaded and can still be looked up.
            if (id == BuildingTypeID.FastEgg
                ||
                id == BuildingTypeID.FoodEgg
                ||
                id == BuildingTypeID.StoneEgg
                ||
                id == BuildingTypeID.SlowEgg
                ||
                id == BuildingTypeID.Bridge_Repaired)
                continue;
            nameList.Add(pair.Key);
        }

        return nameList;
    }

    // Wait for the downloaded configuration before loading the building infos
    private System.Collections.IEnumerator getConfig()
    {
        yield return www;
        string configstring = www.text;
        var config_array = new List<Node>();
        
        // Any List assigned on the line above is replaced here, so only the parsed result reaches
        // ParseConfig.
        config_array = ConfigManager.getConfig(configstring);
        // Nothing is cleared first. If buildings are already loaded, the Add calls in ParseConfig
        // and UpdateCaches throw on the repeated keys, so this path expects empty tables.
        ParseConfig(config_array);
        // SendMessage calls a method named BuildingsInfoLoaderCompleted on every MonoBehaviour
        // attached to this GameObject.
        base.SendMessage("BuildingsInfoLoaderCompleted");
    }

    // Local fetch of building infos
    // This is called at game init
    private void LoadBuildings()
    {
        // The SVN branch always reloads. It empties both dictionaries first, so re-adding the same
        // BUILDINGTYPE names and IDs does not throw.
        if (ConfigSwitcher.IsLoadFromSVN) 
        {
            // DEBUG USE SVN CONFIG
            ClearBuildings();
            // The relative path resolves against the process working directory. A missing file
            // makes File.ReadAllText throw, and the completion message is then not sent.
            ParseConfig(ConfigManager.getConfig(File.ReadAllText("SVN/Configs/Buildings.txt")));
            base.SendMessage("BuildingsInfoLoaderCompleted");
            return;
        }

        // The dictionaries are static, so a second loader instance, or a second Awake, finds them
        // filled. It skips parsing but still sends the completion message so its listeners are not
        // left waiting.
        if (BuildingsInfo.Count > 0)
        {
            // Already loaded
            base.SendMessage("BuildingsInfoLoaderCompleted");
            return;
        }

        // Reached only when BuildingsInfo is empty, which is why this first load does not need to
        // clear anything.
        TextAsset bytes = AssetLoader.Load<TextAsset>("Configs/Buildings");
        var config_array = new List<Node>();

        // If the asset is missing, config_array stays an empty list. ParseConfig then adds
        // nothing, and completion is still reported with empty tables.
        if (bytes != null)
        {
            config_array = ConfigManager.getConfig(bytes);
        }

        ParseConfig(config_array);
        base.SendMessage("BuildingsInfoLoaderCompleted");
    }

    /// <summary>
    /// Walks a flat node stream in which BeginSectionNode and EndSectionNode bracket ValueNodes.
    /// Values are gathered by name between the markers, and each closing marker decides what object
    /// they build. A BUILDING section adds one BuildingInfo to BuildingsInfo. An EGG_INFOS section
    /// overwrites fields of the shared EggInfos. Any other section name is read and then ignored.
    /// Once every node is handled, UpdateCaches rebuilds the ID index.
    /// </summary>
    private static void ParseConfig(List<Node> config_array)
    {
        // Parsing variables
        Dictionary<string, ValueNode> cur_section_value = new Dictionary<string, ValueNode>();

        // Node order matters. A value is only used if it appears after its section's
        // BeginSectionNode and before the matching EndSectionNode.
        foreach (Node cur_node in config_array)
        {
            if (cur_node is BeginSectionNode)
            {
                // Clearing at each section start keeps values from one section out of the next.
                // Values that appear after an EndSectionNode are dropped by the next
                // BeginSectionNode.
                cur_section_value.Clear();
                continue;
            }
            if (cur_node is ValueNode)
            {
                // The indexer overwrites, so if a key appears twice in one section, the later
                // value wins.
                cur_section_value[cur_node.name] = cur_node as ValueNode;
                continue;
            }
            
            // The accumulator is not cleared at a section end. It only resets at the next
            // BeginSectionNode.
            if (cur_node is EndSectionNode)
            {
                // The match is case-sensitive, so a section named "Building" falls through both
                // branches and produces nothing.
                if (cur_node.name == "BUILDING")
                {
                    BuildingInfo new_building;

                    // This single ID both picks the BuildingInfo subclass in the switch below and
                    // becomes the key in BuildingsInfoByID.
                    int building_id = (int)cur_section_value.GetIntNodeSafe("BUILDINGTYPEID").intValue;

                    // Each case creates the subclass for its type and fills only that subclass's
                    // extra fields. The fields every building shares are set after the switch, so
                    // they apply to every branch, including the plain BuildingInfo default.
                    switch ((BuildingTypeID)building_id)
                    {
                        case BuildingTypeID.MainBuilding:
                            // The MainBuilding settings cover priest and worker limits, hire times
                            // and costs, plus the cost and time for the first and second sets.
                            new_building =
                                new MainBuildingBuildingInfo()
                                {
                                    MaximumPriest = cur_section_value.GetIntNodeSafe("MAXIMUM_PRIEST").intValue,
                                    MaximumWorker = cur_section_value.GetIntNodeSafe("MAXIMUM_WORKER").intValue,
                                    HirePriestTimeInSecond = cur_section_value.GetFloatNodeSafe("HIREPRIESTTIMEINSECOND").floatValue,
                                    HireWorkerTimeInSecond = cur_section_value.GetFloatNodeSafe("HIREWORKERTIMEINSECOND").floatValue,
                                    HirePriestCost = cur_section_value.GetIntNodeSafe("HIREPRIESTCOST").intValue,
                                    HireWorkerCost = cur_section_value.GetIntNodeSafe("HIREWORKERCOST").intValue,

                                    FirstSetCost = cur_section_value.GetIntNodeSafe("FIRSTSET_COST").intValue,
                                    SecondSetCost = cur_section_value.GetIntNodeSafe("SECONDSET_COST").intValue,
                                    TimeToSpruceToFirstSet = cur_section_value.GetFloatNodeSafe("TIME_TO_SPRUCE_TO_FIRSTSET_IN_SECOND").floatValue,
                                    TimeToSpruceToSecondSet = cur_section_value.GetFloatNodeSafe("TIME_TO_SPRUCE_TO_SECONDSET_IN_SECOND").floatValue,
                                };
                            break;
                        case BuildingTypeID.Quarry:
                            // The quarry reads three trade tiers, each with time, gold cost, stone
                            // and required workers. That block is repeated for the base, FirstSet
                            // and SecondSet variants, so there are 36 keys in all.
                            new_building =
                                new QuarryBuildingInfo()
                                {
                                    Trade_1_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_1_TIMEINSECOND").floatValue,
                                    Trade_1_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_1_GOLDCOST").intValue,
                                    Trade_1_Stone = cur_section_value.GetIntNodeSafe("TRADE_1_STONE").intValue,
                                    Trade_1_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_1_REQUIRED_WORKER").intValue,
                                    Trade_2_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_2_TIMEINSECOND").floatValue,
                                    Trade_2_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_2_GOLDCOST").intValue,
                                    Trade_2_Stone = cur_section_value.GetIntNodeSafe("TRADE_2_STONE").intValue,
                                    Trade_2_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_2_REQUIRED_WORKER").intValue,
                                    Trade_3_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_3_TIMEINSECOND").floatValue,
                                    Trade_3_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_3_GOLDCOST").intValue,
                                    Trade_3_Stone = cur_section_value.GetIntNodeSafe("TRADE_3_STONE").intValue,
                                    Trade_3_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_3_REQUIRED_WORKER").intValue,

                                    Trade_1_FirstSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_1_FIRSTSET_TIMEINSECOND").floatValue,
                                    Trade_1_FirstSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_1_FIRSTSET_GOLDCOST").intValue,
                                    Trade_1_FirstSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_1_FIRSTSET_STONE").intValue,
                                    Trade_1_FirstSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_1_FIRSTSET_REQUIRED_WORKER").intValue,
                                    Trade_2_FirstSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_2_FIRSTSET_TIMEINSECOND").floatValue,
                                    Trade_2_FirstSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_2_FIRSTSET_GOLDCOST").intValue,
                                    Trade_2_FirstSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_2_FIRSTSET_STONE").intValue,
                                    Trade_2_FirstSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_2_FIRSTSET_REQUIRED_WORKER").intValue,
                                    Trade_3_FirstSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_3_FIRSTSET_TIMEINSECOND").floatValue,
                                    Trade_3_FirstSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_3_FIRSTSET_GOLDCOST").intValue,
                                    Trade_3_FirstSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_3_FIRSTSET_STONE").intValue,
                                    Trade_3_FirstSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_3_FIRSTSET_REQUIRED_WORKER").intValue,

                                    Trade_1_SecondSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_1_SECONDSET_TIMEINSECOND").floatValue,
                                    Trade_1_SecondSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_1_SECONDSET_GOLDCOST").intValue,
                                    Trade_1_SecondSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_1_SECONDSET_STONE").intValue,
                                    Trade_1_SecondSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_1_SECONDSET_REQUIRED_WORKER").intValue,
                                    Trade_2_SecondSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_2_SECONDSET_TIMEINSECOND").floatValue,
                                    Trade_2_SecondSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_2_SECONDSET_GOLDCOST").intValue,
                                    Trade_2_SecondSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_2_SECONDSET_STONE").intValue,
                                    Trade_2_SecondSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_2_SECONDSET_REQUIRED_WORKER").intValue,
                                    Trade_3_SecondSet_TimeInSecond = cur_section_value.GetFloatNodeSafe("TRADE_3_SECONDSET_TIMEINSECOND").floatValue,
                                    Trade_3_SecondSet_GoldCost = cur_section_value.GetIntNodeSafe("TRADE_3_SECONDSET_GOLDCOST").intValue,
                                    Trade_3_SecondSet_Stone = cur_section_value.GetIntNodeSafe("TRADE_3_SECONDSET_STONE").intValue,
                                    Trade_3_SecondSet_Required_Worker = cur_section_value.GetIntNodeSafe("TRADE_3_SECONDSET_REQUIRED_WORKER").intValue,
                                };
                            break;
                        case BuildingTypeID.Bank:
                            new_building =
                                new BankBuildingInfo()
                                {
                                    MaximumGoldKept = cur_section_value.GetIntNodeSafe("MAXIMUMGOLDKEPT").intValue,
                                    MaximumGoldPerCollect = cur_section_value.GetIntNodeSafe("MAXIMUMGOLDPERCOLLECT").intValue
                                };
                            break;
                        case BuildingTypeID.Market:
                            // Trade tiers 1 to 3 each have a bad, best and max stone percentage
                            // and gold multiplier, plus a stone cost and gold reward. StoneCap is
                            // read once.
                            new_building =
                                new MarketBuildingInfo()
                                {
                                    TimeBeforeDeal = cur_section_value.GetFloatNodeSafe("TIMEBEFOREDEAL").floatValue,

                                    TradeBadStonePercentage1 = cur_section_value.GetFloatNodeSafe("TRADEBADSTONEPERCENTAGE1").floatValue,
                                    TradeBadStonePercentage2 = cur_section_value.GetFloatNodeSafe("TRADEBADSTONEPERCENTAGE2").floatValue,
                                    TradeBadStonePercentage3 = cur_section_value.GetFloatNodeSafe("TRADEBADSTONEPERCENTAGE3").floatValue,

                                    TradeBadGoldMultiplier1 = cur_section_value.GetFloatNodeSafe("TRADEBADGOLDMULTIPLIER1").floatValue,
                                    TradeBadGoldMultiplier2 = cur_section_value.GetFloatNodeSafe("TRADEBADGOLDMULTIPLIER2").floatValue,
                                    TradeBadGoldMultiplier3 = cur_section_value.GetFloatNodeSafe("TRADEBADGOLDMULTIPLIER3").floatValue,

                                    TradeBestStonePercentage1 = cur_section_value.GetFloatNodeSafe("TRADEBESTSTONEPERCENTAGE1").floatValue,
                                    TradeBestStonePercentage2 = cur_section_value.GetFloatNodeSafe("TRADEBESTSTONEPERCENTAGE2").floatValue,
                                    TradeBestStonePercentage3 = cur_section_value.GetFloatNodeSafe("TRADEBESTSTONEPERCENTAGE3").floatValue,

                                    TradeBestGoldMultiplier1 = cur_section_value.GetFloatNodeSafe("TRADEBESTGOLDMULTIPLIER1").floatValue,
                                    TradeBestGoldMultiplier2 = cur_section_value.GetFloatNodeSafe("TRADEBESTGOLDMULTIPLIER2").floatValue,
                                    TradeBestGoldMultiplier3 = cur_section_value.GetFloatNodeSafe("TRADEBESTGOLDMULTIPLIER3").floatValue,

                                    TradeMaxStonePercentage1 = cur_section_value.GetFloatNodeSafe("TRADEMAXSTONEPERCENTAGE1").floatValue,
                                    TradeMaxStonePercentage2 = cur_section_value.GetFloatNodeSafe("TRADEMAXSTONEPERCENTAGE2").floatValue,
                                    TradeMaxStonePercentage3 = cur_section_value.GetFloatNodeSafe("TRADEMAXSTONEPERCENTAGE3").floatValue,

                                    TradeMaxGoldMultiplier1 = cur_section_value.GetFloatNodeSafe("TRADEMAXGOLDMULTIPLIER1").floatValue,
                                    TradeMaxGoldMultiplier2 = cur_section_value.GetFloatNodeSafe("TRADEMAXGOLDMULTIPLIER2").floatValue,
                                    TradeMaxGoldMultiplier3 = cur_section_value.GetFloatNodeSafe("TRADEMAXGOLDMULTIPLIER3").floatValue,

                                    Trade_1_StoneCost = cur_section_value.GetIntNodeSafe("TRADE_1_STONECOST").intValue,
                                    Trade_1_Gold = cur_section_value.GetIntNodeSafe("TRADE_1_GOLD").intValue,
                                    Trade_2_StoneCost = cur_section_value.GetIntNodeSafe("TRADE_2_STONECOST").intValue,
                                    Trade_2_Gold = cur_section_value.GetIntNodeSafe("TRADE_2_GOLD").intValue,
                                    Trade_3_StoneCost = cur_section_value.GetIntNodeSafe("TRADE_3_STONECOST").intValue,
                                    Trade_3_Gold = cur_section_value.GetIntNodeSafe("TRADE_3_GOLD").intValue,
                                    StoneCap = cur_section_value.GetIntNodeSafe("STONECAP").intValue
                                };
                            break;
                        // All three hideout types share one ThiefBuildingInfo shape. They differ
                        // only by the ID and the common fields set later.
                        case BuildingTypeID.Thief_Hideout_Urn:
                        case BuildingTypeID.Thief_Hideout_Monolith:
                        case BuildingTypeID.Thief_Hideout_Underwater:
                            new_building =
                                new ThiefBuildingInfo()
                                {
                                    TimeToStealInSeconds = cur_section_value.GetFloatNodeSafe("TIMETOSTEALINSECONDS").floatValue,
                                    TimeToGetBackMoneyInSeconds = cur_section_value.GetFloatNodeSafe("TIMETOGETBACKMONEYINSECONDS").floatValue
                                };
                            break;
                        case BuildingTypeID.Port:
                            // The port reads one gold cost and three timings, for activation,
                            // exchange and the gap between offers.
                            new_building =
                                new PortBuildingInfo()
                                {
                                    ActivationCostInGold = cur_section_value.GetIntNodeSafe("ACTIVATIONCOSTINGOLD").intValue,
                                    TimeToActivateInSeconds = cur_section_value.GetFloatNodeSafe("TIMETOACTIVATEINSECONDS").floatValue,
                                    TimeToExchangeInSeconds = cur_section_value.GetFloatNodeSafe("TIMETOEXCHANGEINSECONDS").floatValue,
                                    TimeBetweenOffersInSeconds = cur_section_value.GetFloatNodeSafe("TIMEBETWEENOFFERSINSECONDS").floatValue

                                };
                            break;

                        default:
                            // Embelish01 to Embelish06 get a CivilizationEmbellishInfo only while
                            // EmbellishFlag is Civilization; with any other flag value they fall through to
                            // a plain BuildingInfo.
                            if (ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization && 
                                ((BuildingTypeID)building_id == BuildingTypeID.Embelish01 || (BuildingTypeID)building_id == BuildingTypeID.Embelish02 
                                || (BuildingTypeID)building_id == BuildingTypeID.Embelish03 || (BuildingTypeID)building_id == BuildingTypeID.Embelish04 
                                || (BuildingTypeID)building_id == BuildingTypeID.Embelish05 || (BuildingTypeID)building_id == BuildingTypeID.Embelish06))
                            {
                                new_building =
                                    new CivilizationEmbellishInfo()
                                    {
                                        FullyFunctionnalDurationInSecond = cur_section_value.GetFloatNodeSafe("FULLYFUNCTIONNALDURATIONINSECOND").floatValue,
                                        MalfunctionnalDurationInSecond = cur_section_value.GetFloatNodeSafe("MALFUNCTIONNALDURATIONINSECOND").floatValue,
                                        MalfunctionnalFullRepairCostInSecond = cur_section_value.GetFloatNodeSafe("MALFUNCTIONNALFULLREPAIRCOSTINSECOND").floatValue,
                                        BrokenFullRepairCostInSecond = cur_section_value.GetFloatNodeSafe("BROKENFULLREPAIRCOSTINSECOND").floatValue
                                    };
                            }
                            else
                            {
                                new_building = new BuildingInfo();
                            }
                            break;
                    }

                    // These shared fields are written after the switch so that every subclass gets
                    // them. The ID is stored here as well, and GetListOfTypeNames and UpdateCaches
                    // read it back later.
                    new_building.buildingTypeID                 = (BuildingTypeID)building_id;
                    // BUILDINGTYPE becomes the dictionary key at the Add below, so it must be
                    // unique across all BUILDING sections.
                    new_building.buildingType                   = cur_section_value.GetStringNodeSafe("BUILDINGTYPE").stringValue;
                    new_building.displayName                    = cur_section_value.GetStringNodeSafe("DISPLAYNAME").stringValue;
                    new_building.GoldCost                       = cur_section_value.GetIntNodeSafe("GOLDCOST").intValue;
                    new_building.StoneCost                      = cur_section_value.GetIntNodeSafe("STONECOST").intValue;
                    new_building.WorkersCost                    = cur_section_value.GetIntNodeSafe("WORKERSCOST").intValue;
                    new_building.PriestCost                     = cur_section_value.GetIntNodeSafe("PRIESTCOST").intValue;
                    new_building.TimeToBuildInSeconds           = cur_section_value.GetFloatNodeSafe("TIMETOBUILDINSECONDS").floatValue;
                    new_building.SelectionScaleMin              = cur_section_value.GetFloatNodeSafe("SELECT_SCALE_MIN").floatValue;
                    new_building.SelectionScaleMax              = cur_section_value.GetFloatNodeSafe("SELECT_SCALE_MAX").floatValue;
                    new_building.SelectionOffsetX               = cur_section_value.GetFloatNodeSafe("SELECT_OFFSET_X").floatValue;
                    new_building.SelectionOffsetY               = cur_section_value.GetFloatNodeSafe("SELECT_OFFSET_Y").floatValue;
                    new_building.TimeToCollectInSeconds         = cur_section_value.GetFloatNodeSafe("TIMETOCOLLECTINSECONDS").floatValue;
                    new_building.TimeBetweenCollectionInSeconds = cur_section_value.GetFloatNodeSafe("TIMEBETWEENCOLLECTIONINSECONDS").floatValue;
                    new_building.CollectedGold                  = cur_section_value.GetIntNodeSafe("COLLECTEDGOLD").intValue;
                    new_building.CollectedStone                 = cur_section_value.GetIntNodeSafe("COLLECTEDSTONE").intValue;
                    new_building.IconOffsetX                    = cur_section_value.GetFloatNodeSafe("ICONOFFSETX").floatValue;
                    new_building.IconOffsetY                    = cur_section_value.GetFloatNodeSafe("ICONOFFSETY").floatValue;
                    new_building.IconName                       = cur_section_value.GetStringNodeSafe("ICONNAME").stringValue;
                    new_building.ProgressbarOffsetX             = cur_section_value.GetFloatNodeSafe("PROGRESSBAROFFSETX").floatValue;
                    new_building.ProgressbarOffsetY             = cur_section_value.GetFloatNodeSafe("PROGRESSBAROFFSETY").floatValue;
                    new_building.JoyPerHouse                    = cur_section_value.GetIntNodeSafe("JOYPERHOUSE").intValue;
                    new_building.NeedFirstSet                   = cur_section_value.GetBoolNodeSafe("NEED_FIRSTSET").boolValue;
                    new_building.NeedSecondSet                  = cur_section_value.GetBoolNodeSafe("NEED_SECONDSET").boolValue;
                    new_building.ColliderOffsetX                = cur_section_value.GetFloatNodeSafe("COLLIDER_OFFSETX").floatValue;
                    new_building.ColliderOffsetY                = cur_section_value.GetFloatNodeSafe("COLLIDER_OFFSETY").floatValue;
                    new_building.ColliderScaleX                 = cur_section_value.GetFloatNodeSafe("COLLIDER_SCALEX").floatValue;
                    new_building.ColliderScaleY                 = cur_section_value.GetFloatNodeSafe("COLLIDER_SCALEY").floatValue;
                    new_building.AnimRandom                     = cur_section_value.GetBoolNodeSafe("ANIM_RANDOM").boolValue;
                    new_building.AnimLoop                       = cur_section_value.GetBoolNodeSafe("ANIM_LOOP").boolValue;
                    new_building.AnimFront                      = cur_section_value.GetBoolNodeSafe("ANIM_FRONT").boolValue;
                    new_building.AnimBack                       = cur_section_value.GetBoolNodeSafe("ANIM_BACK").boolValue;
                    new_building.AnimRandomMinDelay             = cur_section_value.GetFloatNodeSafe("ANIM_MIN_DELAY").floatValue;
                    new_building.AnimRandomMaxDelay             = cur_section_value.GetFloatNodeSafe("ANIM_MAX_DELAY").floatValue;
                    new_building.AnimRandomLoopRepetition       = cur_section_value.GetIntNodeSafe("ANIM_LOOP_REPETITION").intValue;


                    // DESCRIPTION is read with the plain indexer and a direct cast, unlike the
                    // other keys. A section without it throws KeyNotFoundException, and a
                    // non-string node throws InvalidCastException. "@@" marks line breaks, so
                    // "Build it@@Then wait" becomes two lines.
                    new_building.Description = ((StringNode)cur_section_value["DESCRIPTION"]).stringValue.Replace("@@", "\n");

                    // Set description values
                    for (int i = 1; cur_section_value.ContainsKey("INSTANCE_FIELDS_" + i); i++)
                    {
                        // Keys are probed from INSTANCE_FIELDS_1 upward, and the loop stops at the
                        // first missing number. With _1, _2 and _4 present, only the first two are
                        // added.
                        new_building.InstanceFields.Add(cur_section_value["INSTANCE_FIELDS_" + i].value);
                    }
                    

                    // Add throws ArgumentException if this BUILDINGTYPE is already stored. That
                    // aborts the rest of the parse, and UpdateCaches is never reached.
                    BuildingsInfo.Add(new_building.buildingType, new_building);
                }
                else if (cur_node.name == "EGG_INFOS")
                {
                    // The egg settings are written into the existing static object rather than a
                    // new one. Clearing the buildings does not reset them, so they only change
                    // when an EGG_INFOS section is parsed.
                    mEggInfos.FastEggValueVariation     = cur_section_value.GetFloatNodeSafe("FASTEGGVALUEVARIATION").floatValue;
                    mEggInfos.SlowEggValueVariation     = cur_section_value.GetFloatNodeSafe("SLOWEGGVALUEVARIATION").floatValue;

                    mEggInfos.SlowStartDurationInSec    = cur_section_value.GetFloatNodeSafe("SLOWSTARTDURATIONINSEC").floatValue;
                    mEggInfos.SlowGrowthDurationInSec   = cur_section_value.GetFloatNodeSafe("SLOWGROWTHDURATIONINSEC").floatValue;
                    mEggInfos.SlowMatureDurationInSec   = cur_section_value.GetFloatNodeSafe("SLOWMATUREDURATIONINSEC").floatValue;
                    mEggInfos.SlowRottenDuration        = cur_section_value.GetFloatNodeSafe("SLOWROTTENDURATION").floatValue;

                    mEggInfos.MediumStartDurationInSec  = cur_section_value.GetFloatNodeSafe("MEDIUMSTARTDURATIONINSEC").floatValue;
                    mEggInfos.MediumGrowthDurationInSec = cur_section_value.GetFloatNodeSafe("MEDIUMGROWTHDURATIONINSEC").floatValue;
                    mEggInfos.MediumMatureDurationInSec = cur_section_value.GetFloatNodeSafe("MEDIUMMATUREDURATIONINSEC").floatValue;
                    mEggInfos.MediumRottenDuration      = cur_section_value.GetFloatNodeSafe("MEDIUMROTTENDURATION").floatValue;

                    mEggInfos.FastStartDurationInSec    = cur_section_value.GetFloatNodeSafe("FASTSTARTDURATIONINSEC").floatValue;
                    mEggInfos.FastGrowthDurationInSec   = cur_section_value.GetFloatNodeSafe("FASTGROWTHDURATIONINSEC").floatValue;
                    mEggInfos.FastMatureDurationInSec   = cur_section_value.GetFloatNodeSafe("FASTMATUREDURATIONINSEC").floatValue;
                    mEggInfos.FastRottenDuration        = cur_section_value.GetFloatNodeSafe("FASTROTTENDURATION").floatValue;

                    // The four chapters are fixed here, so EggPresetByChapter must hold at least
                    // four entries. Keys are built with no separator between chapter and name, for
                    // example chap 0 and level 2 give "CHAP_1FOODGROWTH3".
                    for (int chap = 0; chap < 4; ++chap)
                    {
                        string chapPrefix = "CHAP_" + (chap + 1);
                        // Each chapter reads EGG_LEVEL levels. Every array indexed by level must
                        // be at least that long.
                        for (int level = 0; level < EggPresetByChapter.EGG_LEVEL; ++level)
                        {
                            mEggInfos.EggPresetByChapter[chap].FoodGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "FOODGROWTH" + (level + 1).ToString()).intValue;
                            // The count becomes level + 1 each time a positive value is seen, and
                            // it is never lowered or reset here. After both loops it is the
                            // highest positive level of the last chapter that had one. If chapter
                            // 1 is positive up to level 5 and chapter 4 up to level 3, the result
                            // is 3.
                            if (mEggInfos.EggPresetByChapter[chap].FoodGrowth[level] > 0)
                                mEggInfos.FoodGrowthLevelCount = level + 1;
                            mEggInfos.EggPresetByChapter[chap].StoneGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "STONEGROWTH" + (level + 1).ToString()).intValue;
                            if (mEggInfos.EggPresetByChapter[chap].StoneGrowth[level] > 0)
                                mEggInfos.StoneGrowthLevelCount = level + 1;

                            mEggInfos.EggPresetByChapter[chap].FastFoodGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "FASTFOODGROWTH" + (level + 1).ToString()).intValue;
                            mEggInfos.EggPresetByChapter[chap].FastStoneGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "FASTSTONEGROWTH" + (level + 1).ToString()).intValue;
                            // A fast level only counts when both food and stone growth are
                            // positive. With food 10 and stone 0 at level 2, FastGrowthLevelCount
                            // is not set to 2 for that entry.
                            if (mEggInfos.EggPresetByChapter[chap].FastFoodGrowth[level] > 0 && mEggInfos.EggPresetByChapter[chap].FastStoneGrowth[level] > 0)
                                mEggInfos.FastGrowthLevelCount = level + 1;

                            mEggInfos.EggPresetByChapter[chap].SlowFoodGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "SLOWFOODGROWTH" + (level + 1).ToString()).intValue;
                            mEggInfos.EggPresetByChapter[chap].SlowStoneGrowth[level] = cur_section_value.GetIntNodeSafe(chapPrefix + "SLOWSTONEGROWTH" + (level + 1).ToString()).intValue;
                            // The same both-positive rule applies to slow eggs. Food and stone
                            // counts use separate single-value checks above.
                            if (mEggInfos.EggPresetByChapter[chap].SlowFoodGrowth[level] > 0 && mEggInfos.EggPresetByChapter[chap].SlowStoneGrowth[level] > 0)
                                mEggInfos.SlowGrowthLevelCount = level + 1;
                            // The two slow mount flags are stored for every level and do not
                            // affect any level count.
                            mEggInfos.EggPresetByChapter[chap].SlowFirstMountAvailable[level] = cur_section_value.GetBoolNodeSafe(chapPrefix + "SLOWFIRSTMOUNTAVAILABLE" + (level + 1).ToString()).boolValue;
                            mEggInfos.EggPresetByChapter[chap].SlowSecondMountAvailable[level] = cur_section_value.GetBoolNodeSafe(chapPrefix + "SLOWSECONDMOUNTAVAILABLE" + (level + 1).ToString()).boolValue;
                        }
                    }
                }
            }
        }

        // Runs once per parse, after every section is processed, so the ID index matches the full
        // name table.
        UpdateCaches();
    }

    /// <summary>
    /// Clears the BuildingsInfo container.
    /// </summary>
    private static void ClearBuildings()
    {
        // Empties the name table together with the ID index, so the next parse can re-add the same
        // keys without Add throwing. EggInfos is left untouched.
        BuildingsInfo.Clear();
        ClearCaches();
    }

    public void Awake()
    {
        // Loading starts in Awake, so the completion message is sent during this component's
        // initialisation.
        LoadBuildings();
    }


    ~BuildingsInfoLoader()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        // Passing true lets Dispose(bool) release the download handle.
        Dispose(true);
        // After an explicit dispose, the finalizer has nothing left to do, so it is suppressed.
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Both the disposing flag and the null check are needed. Repeated Dispose calls find www
        // already null and do nothing.
        if (disposing && www != null)
        {
            www.Dispose();
            www = null;
        }
    }

    /// <summary>
    /// Copies every entry of BuildingsInfo into BuildingsInfoByID with Add. The ID index must be
    /// empty beforehand, and no two buildings may share a BUILDINGTYPEID. Otherwise Add throws
    /// ArgumentException.
    /// </summary>
    private static void UpdateCaches()
    {
        foreach(var pair in BuildingsInfo)
        {
            // Both tables hold the same BuildingInfo object, so a change made through one lookup
            // is seen through the other.
            BuildingsInfoByID.Add(pair.Value.buildingTypeID, pair.Value);
        }
    }

    /// <summary>
    /// Called only from ClearBuildings, so the ID index is never emptied while name entries remain.
    /// </summary>
    private static void ClearCaches()
    {
        BuildingsInfoByID.Clear();
    }
}
